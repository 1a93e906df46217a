using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

using QuabeTro.Constable;
using QuabeTro.ComponentModel;
using QuabeTro.Design.Persistence;

namespace QuabeTro.Constable.Design.Persistence
{
	/// <summary>
	/// Holds one policy with its store, moniker, undo engine and dirty flag. Any change to these
	/// raises PolicyDocumentChanged.
	/// </summary>
	public sealed class PolicyDocument
	{
		#region Events
		EventHandler _eventHandler;
		
		public event EventHandler PolicyDocumentChanged
		{
			// Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
			// do not lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add    { _eventHandler = (EventHandler)Delegate.Combine(_eventHandler, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _eventHandler = (EventHandler)Delegate.Remove(_eventHandler, value); }
		}

		#endregion

		#region Private fields
		private AuthorizationPolicy	_policy;
		private PersistentStore		_store;
		private PersistentMoniker	_moniker;
		private UndoEngine			_undoEngine;
		private bool				_isDirty;
		#endregion

		#region Constructors

		public PolicyDocument() : this( null, null, null, null )
		{
		}

		public PolicyDocument(PersistentStore store) : this( store, null, null, null )
		{
		}

		public PolicyDocument(PersistentStore store, AuthorizationPolicy policy) : this( store, policy, null, null )
		{
		}

		public PolicyDocument(PersistentStore store, AuthorizationPolicy policy, PersistentMoniker moniker) : this( store, policy, moniker, null )
		{
		}

		/// <summary>
		/// Defaults to true; nothing in this class sets it to false.
		/// </summary>
		private bool _loadedCleanly = true;
		/// <summary>
		/// Order matters. The store must exist before the moniker, because a null moniker is
		/// created by the store. The policy must exist before the undo engine, because the engine
		/// is rooted on it.
		/// </summary>
		public PolicyDocument(PersistentStore store, AuthorizationPolicy policy, PersistentMoniker moniker, UndoEngine undoEngine)
		{
			PersistentStore = store;
			Policy = policy;
			PersistentMoniker = moniker;
			UndoEngine = undoEngine;
		}

		#endregion

		#region Properties

		public PersistentStore PersistentStore
		{
			get	{ return _store; }
			set
			{
				// If the input value is invalid, create a file-based store as a default.
				if (value == null)
				{
					// After this the store is never null, so the moniker fallback can call it.
					value = new FilePolicyStore();
				}

				_store = value;
				OnPolicyDocumentChanged();
			}
		}
		
		public PersistentMoniker PersistentMoniker
		{
			get	{ return _moniker; }
			set
			{
				// If the input value is invalid, create an emptymoniker as a default.
				if (value == null)
				{
					value = this.PersistentStore.CreateEmptyMoniker();
				}

				_moniker = value;
				OnPolicyDocumentChanged();
			}
		}
		
		public AuthorizationPolicy Policy
		{
			get	{ return _policy; }
			set
			{
				// Unwire the event handlers for the previous Policy, if one exists.
				UnwireChangeEvents(_policy);
				
				// If the input value is invalid, create a default policy model.
				if (value == null)
				{
					value = new AuthorizationPolicy();
				}

				// Save the new policy model as a member variable.
				_policy = value;

				// Update the properties of the UndoEngine to reflect the new policy model.
				// Root the UndoEngine instance on the new policy model, if one exists.
				if (_undoEngine != null)
				{
					// During construction the engine is still null here; the UndoEngine setter
					// roots itself later.
					_undoEngine.RootInstance = ((IChangeEventSource)value);
				}

				// Wire the event handlers for the new Policy.
				WireChangeEvents(_policy);

				OnPolicyDocumentChanged();
			}
		}

		public UndoEngine UndoEngine
		{
			get	{ return _undoEngine; }
			set
			{
				// Unwire the event handlers for the previous UndoEngine, if one exists.
				UnwireUndoEvents(_undoEngine);

				// If the input value is invalid, create an UndoEngine as a default.
				if (value == null)
				{
					value = new UndoEngine();
				}

				// Save the new UndoEngine as a member variable.
				_undoEngine = value;
				
				// Clear any existing undo or redo entries in the UndoEngine.
				_undoEngine.Clear();

				// Root the new UndoEngine on the Policy model.
				_undoEngine.RootInstance = ((IChangeEventSource)this.Policy);

				// Wire the event handlers for the new UndoEngine.
				WireUndoEvents(_undoEngine);

				OnPolicyDocumentChanged();
			}
		}

		public bool LoadedCleanly
		{
			get { return _loadedCleanly; }
			set	{ _loadedCleanly = value; }
		}

		#endregion

		#region Change tracking and notification

		public bool IsDirty
		{
			get { return _isDirty; }
		}

		public void MarkDirty()
		{
			SetDirty(true);
		}

		public void MarkClean()
		{
			SetDirty(false);
		}

		private void SetDirty(bool dirty)
		{
			// If the dirty bit has changed, fire an events.
			if (dirty != _isDirty)
			{
				_isDirty = dirty;
				OnPolicyDocumentChanged();
			}
		}

		#endregion

		#region Event Handlers
		private void OnPolicyDocumentChanged()
		{
			OnPolicyDocumentChanged(EventArgs.Empty);
		}

		private void OnPolicyDocumentChanged(EventArgs e)
		{
            if (_eventHandler != null)
            {
				_eventHandler(this, e);
            }
		}

		#endregion

		#region Helper methods
		private void WireChangeEvents(IChangeEventSource source)
		{
			if (source != null)
			{
				source.InstanceChanging += new ChangeEventHandler(this.HandlePolicyChanging);
				source.InstanceChanged += new ChangeEventHandler(this.HandlePolicyChanged);
			}
		}

		private void UnwireChangeEvents(IChangeEventSource source)
		{
			if (source != null)
			{
				source.InstanceChanging -= new ChangeEventHandler(this.HandlePolicyChanging);
				source.InstanceChanged -= new ChangeEventHandler(this.HandlePolicyChanged);
			}
		}

		private void WireUndoEvents(UndoEngine source)
		{
			if (source != null)
			{
				source.UndoComplete += new EventHandler(this.HandleUndoRedoComplete);
				source.RedoComplete += new EventHandler(this.HandleUndoRedoComplete);
			}
		}

		private void UnwireUndoEvents(UndoEngine source)
		{
			if (source != null)
			{
				source.UndoComplete -= new EventHandler(this.HandleUndoRedoComplete);
				source.RedoComplete -= new EventHandler(this.HandleUndoRedoComplete);
			}
		}
		
		#endregion

		#region Event Handlers
		
		private void HandleUndoRedoComplete(object sender, EventArgs e)
		{
			// With no undo entries left, the policy counts as back to its saved state. For
			// example, one edit followed by one undo leaves zero entries and the document is
			// clean.
			if (this.UndoEngine.UndoItems.Count == 0)
			{
				MarkClean();
			}
			else
			{
	            OnPolicyDocumentChanged();
            }
        }

		private void HandlePolicyChanging(object sender, ChangeEventArgs e)
		{
		}

		private void HandlePolicyChanged(object sender, ChangeEventArgs e)
		{
			// This notifies only on the clean-to-dirty change. Later changes notify only when the
			// sender is the policy, and that first change notifies twice.
			MarkDirty();

            // If the policy itself raised the change, notify listeners.
			if ( sender is AuthorizationPolicy )
            {
	            OnPolicyDocumentChanged();
            }
		}
		#endregion
	}
}
