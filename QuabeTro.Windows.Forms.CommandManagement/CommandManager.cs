/*
 * Connects commands to Windows Forms UI elements through adapters and refreshes those elements
 * whenever the application goes idle. Adapter factories are found once per process by scanning an
 * assembly's exported types, and they are keyed by the UI element type they serve. SetCommand uses
 * that table to create one adapter per element and stores it in _commandAssociations. The manager
 * watches its CommandCollection so that removing or clearing commands disposes the matching
 * adapters. As the collection's Owner it receives execution errors, raises ExecuteException, and
 * shows a message box unless a handler marks the error handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace QuabeTro.Windows.Forms.CommandManagement
{
	[DefaultEvent("RefreshCommandState")]
	[Designer(typeof(QuabeTro.Windows.Forms.CommandManagement.Design.CommandManagerDesigner))]
	[ProvideProperty("Command", typeof(Component))]
	public class CommandManager : Component, IExtenderProvider, ISupportInitialize, IExecuteExceptionHandler
	{
		/// <summary>
		/// Lets SetCommandGroupFlag run one loop while the caller chooses which flag is set.
		/// </summary>
		private delegate void SetCommandFlagDelegate(Command cmd, bool flag);

		private CommandCollection _commands;
		/// <summary>
		/// Maps each UI element to its single adapter; the adapter holds the command.
		/// </summary>
		private Hashtable _commandAssociations;
		/// <summary>
		/// Static and shared by every manager, keyed by exact Type; a later registration for the
		/// same type replaces the earlier factory.
		/// </summary>
		private static Hashtable _uiElementFactories = new Hashtable();
		private static CultureInfo _invariantCulture = CultureInfo.InvariantCulture;

		private CommandCollection HookedCommands
		{
			get
			{
				return _commands;
			}
			// Handlers are removed from the old collection before being added to the new one, so a
			// replaced collection no longer drives this manager.
			[MethodImpl(MethodImplOptions.Synchronized)]
				set
			{
				if ((_commands != null))
				{
					_commands.CommandAdded -= OnCommandAdded;
					_commands.CommandsCleared -= OnCommandsCleared;
					_commands.CommandRemoved -= OnCommandRemoved;
				}
				_commands = value;
				if ((_commands != null))
				{
					_commands.CommandAdded += OnCommandAdded;
					_commands.CommandsCleared += OnCommandsCleared;
					_commands.CommandRemoved += OnCommandRemoved;
				}
			}
		}

		public event EventHandler RefreshCommandState
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				RefreshCommandStateEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				RefreshCommandStateEvent -= value;
			}
		}
		private EventHandler RefreshCommandStateEvent;

		public event ExecuteExceptionEventHandler ExecuteException
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ExecuteExceptionEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ExecuteExceptionEvent -= value;
			}
		}
		private ExecuteExceptionEventHandler ExecuteExceptionEvent;

		public void ShowCommands(string groupName, bool visible)
		{
			SetCommandGroupFlag(new SetCommandFlagDelegate(SetCommandVisible), groupName, visible);
		}

		public void EnableCommands(string groupName, bool enabled)
		{
			SetCommandGroupFlag(new SetCommandFlagDelegate(SetCommandEnabled), groupName, enabled);
		}

		public void CheckCommands(string groupName, bool @checked)
		{
			SetCommandGroupFlag(new SetCommandFlagDelegate(SetCommandChecked), groupName, @checked);
		}

		/// <summary>
		/// Group names match case-insensitively under the invariant culture, so "Edit" matches
		/// "EDIT". A null group becomes "", which matches commands left at the constructor's empty
		/// GroupName.
		/// </summary>
		private void SetCommandGroupFlag(SetCommandFlagDelegate del, string groupName, bool flag)
		{
			if ((groupName == null))
			{
				groupName = string.Empty;
			}
			foreach(Command cmd in HookedCommands)
			{
				if (0 == _invariantCulture.CompareInfo.Compare(cmd.GroupName, groupName, CompareOptions.IgnoreCase))
				{
					del.Invoke(cmd, flag);
				}
			}
		}

		private void SetCommandVisible(Command cmd, bool visible)
		{
			cmd.Visible = visible;
		}

		private void SetCommandEnabled(Command cmd, bool enabled)
		{
			cmd.Enabled = enabled;
		}

		private void SetCommandChecked(Command cmd, bool @checked)
		{
			cmd.Checked = @checked;
		}

		/// <summary>
		/// Returns null for an element with no adapter; together with SetCommand this backs the
		/// extender property named in ProvideProperty.
		/// </summary>
		[Category("Design")]
		[Description("Gets / sets the command that is associated with this item.")]
		public Command GetCommand(object uiElement)
		{
			IUIElementAdapter adapter = (IUIElementAdapter) _commandAssociations[uiElement];
			if ((adapter != null))
			{
				return adapter.Command;
			}
			return null;
		}

		/// <summary>
		/// Any existing adapter is removed and disposed first, so an element never has two; a null
		/// command only detaches. A command not yet managed is added to Commands. Its factory is
		/// looked up by the element's exact runtime type, so that type must be registered, as
		/// CanExtend reports.
		/// </summary>
		public void SetCommand(object uiElement, Command cmd)
		{
			IUIElementAdapter adapter = (IUIElementAdapter) _commandAssociations[uiElement];
			if ((adapter != null))
			{
				_commandAssociations.Remove(uiElement);
				DisposeAdapter(adapter);
			}
			if ((cmd == null))
			{
				return;
			}
			if (!HookedCommands.Contains(cmd))
			{
				HookedCommands.Add(cmd);
			}
			IUIElementAdapterFactory factory = (IUIElementAdapterFactory) _uiElementFactories[uiElement.GetType()];
			adapter = factory.CreateAdapter(cmd, uiElement);
			_commandAssociations[uiElement] = adapter;
		}

		/// <summary>
		/// Found by designer naming convention: the Command property is written to code only for
		/// elements that have a command.
		/// </summary>
		private bool ShouldSerializeCommand(object uiElement)
		{
			return !(GetCommand(uiElement) == null);
		}

		[Category("Design")]
		[Description("The set of managed commands.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

		public CommandCollection Commands
		   {
			get {
				return HookedCommands;
			}
			set {
				// A null collection is replaced with an empty one so HookedCommands is never null for
				// the loops and lookups here.
				if ((value == null))
				{
					value = new CommandCollection();
				}
				HookedCommands = value;
				// As in the constructor, command errors go to HandleExecuteException here.
				HookedCommands.Owner = this;
				// Adapters refer to commands from the previous collection, so all of them are
				// disposed and dropped.
				ClearCommandAssociations();
			}
		}

		/// <summary>
		/// Exceptions are traced instead of thrown, because an exception escaping a static
		/// constructor would make the type unusable through TypeInitializationException.
		/// </summary>
		static CommandManager()
		{
			try
			{
				RegisterKnownUIElementFactories();
			}
			catch ( Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		public CommandManager()
		{
			HookedCommands = new CommandCollection();
			_commandAssociations = new Hashtable();

			HookedCommands.Owner = this;
			// Application.Idle is a static event, so this subscription keeps the manager
			// referenced and OnIdle running while it stays attached.
			Application.Idle += OnIdle;
		}

		private static void RegisterKnownUIElementFactories()
		{
			RegisterKnownUIElementFactories(Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// Public so other assemblies can add factories. Each public, concrete type implementing
		/// IUIElementAdapterFactory that has a public parameterless constructor is created once and
		/// stored under its UIElementType.
		/// </summary>
		public static void RegisterKnownUIElementFactories(Assembly assm)
		{
			if ((assm == null))
			{
				throw new ArgumentNullException("assm");
			}
			Type [] types = assm.GetExportedTypes();
			foreach(Type t in types)
			{
				if (SupportsUIElementFactory(t))
				{
					ConstructorInfo c = t.GetConstructor(Type.EmptyTypes);
					if (c != null)
					{
						IUIElementAdapterFactory factory = (IUIElementAdapterFactory) c.Invoke(new object[0]);
						_uiElementFactories[factory.UIElementType] = factory;
					}
				}
			}
		}

		private static bool SupportsUIElementFactory(Type t)
		{
			if (!t.IsClass || t.IsAbstract || !typeof(IUIElementAdapterFactory).IsAssignableFrom(t))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Matching is by exact type: with a factory for Button only, a class derived from Button
		/// returns false until its own factory is registered.
		/// </summary>
		protected virtual bool CanExtend(object extendee)
		{
			return !(_uiElementFactories[extendee.GetType()] == null);
		}

		bool IExtenderProvider.CanExtend(object extendee)
		{
			return CanExtend(extendee);
		}

		/// <summary>
		/// Linear scan of all adapters; one command can be bound to several elements.
		/// </summary>
		private ArrayList GetCommandAssociations(Command cmd)
		{
			ArrayList result = new ArrayList();

			foreach(IUIElementAdapter adapter in _commandAssociations.Values)
			{
				if (adapter.Command == cmd)
				{
					result.Add(adapter);
				}
			}
			return result;
		}

		private void OnCommandAdded(object sender, CommandEventArgs e)
		{
			try
			{
			}
			catch ( Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Matches are gathered first, because removing entries from the Hashtable while
		/// enumerating its Values would throw InvalidOperationException.
		/// </summary>
		private void OnCommandRemoved(object sender, CommandEventArgs e)
		{
			ArrayList list = GetCommandAssociations(e.Command);
			foreach(IUIElementAdapter adapter in list)
			{
				_commandAssociations.Remove(adapter.UIElement);
				DisposeAdapter(adapter);
			}
		}

		private void OnCommandsCleared(object sender, EventArgs e)
		{
			ClearCommandAssociations();
		}

		/// <summary>
		/// RefreshCommandState runs first so handlers can update command state before adapters
		/// redraw. An exception is traced, which ends this idle pass for any adapters not yet
		/// updated.
		/// </summary>
		private void OnIdle(object sender, EventArgs e)
		{
			try
			{
				if ((RefreshCommandStateEvent != null))
				{
					RefreshCommandStateEvent.Invoke(this, EventArgs.Empty);
				}
				foreach(IUIElementAdapter adapter in _commandAssociations.Values)
				{
					adapter.UpdateUIElementDisplay();
				}
			}
			catch ( Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Handled starts false, so the message box appears unless an ExecuteException handler sets
		/// it; a failure while reporting is only traced.
		/// </summary>
		protected virtual void HandleExecuteException(Exception ex)
		{
			try
			{
				ExecuteExceptionEventArgs e = new ExecuteExceptionEventArgs(ex, false);
				if (ExecuteExceptionEvent != null)
				{
					ExecuteExceptionEvent.Invoke(this, e);
				}
				if (!e.Handled)
				{
					Interaction.MsgBox(ex.Message, MsgBoxStyle.Exclamation, null);
				}
			}
			catch ( Exception e)
			{
				Trace.WriteLine(e.ToString());
			}
		}

		void IExecuteExceptionHandler.HandleExecuteException(Exception ex)
		{
			HandleExecuteException(ex);
		}

		/// <summary>
		/// Forwards designer initialization to adapters that support it; adapters without it are
		/// skipped.
		/// </summary>
		void ISupportInitialize.BeginInit()
		{
			foreach(IUIElementAdapter adapter in _commandAssociations.Values)
			{
				if (adapter is ISupportInitialize)
				{
					((ISupportInitialize) adapter).BeginInit();
				}
			}
		}

		void ISupportInitialize.EndInit()
		{
			foreach(IUIElementAdapter adapter in _commandAssociations.Values)
			{
				if (adapter is ISupportInitialize)
				{
					((ISupportInitialize) adapter).EndInit();
				}
			}
		}

		private void DisposeAdapter(IUIElementAdapter adapter)
		{
			if ((adapter != null) && (adapter is IDisposable))
			{
				((IDisposable)adapter).Dispose();
			}
		}

		/// <summary>
		/// Disposing in the loop and clearing afterwards avoids modifying the Hashtable during
		/// enumeration.
		/// </summary>
		private void ClearCommandAssociations()
		{
			foreach(IUIElementAdapter adapter in _commandAssociations.Values)
			{
				DisposeAdapter(adapter);
			}

			_commandAssociations.Clear();
		}
	}
}
