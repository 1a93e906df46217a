/*
 * Builds a simulation view of an authorization policy with two fixed child nodes: the distinct
 * actions and the distinct properties that have defined rules matching VisibleOption.Loose and
 * EnabledOption.TrueOnly. Both child objects are created once and read the owner's Policy each
 * time they are enumerated, so they follow policy changes without being rebuilt. The Policy setter
 * moves an AuthorizationContextChanged subscription from the old policy to the new one. When the
 * context changes, the handler asks all views to refresh, and the children recompute their lists
 * on the next enumeration.
 */
using System;
using System.Collections;
using System.ComponentModel;
using QuabeTro.ComponentModel;
using QuabeTro.Constable.Design.TypeInfos;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Views
{
	[TypeInfo(typeof(PolicySimulationViewAdapterTypeInfo))]
	public class PolicySimulationViewAdapter : PolicyViewAdapter, IEnumerable
	{
		#region Class ExecutableActions
		
		private class ExecutableActions : IEnumerable
		{
			#region Private Fields
			
			private PolicySimulationViewAdapter _owner;

			#endregion
	
			#region Constructor

			public ExecutableActions(PolicySimulationViewAdapter owner)
			{
				_owner = owner;
			}

			#endregion

			#region Overrides
			
			public override string ToString()
			{
				return ResHelper.GetString("Info.ExecutableActions");
			}
			
			#endregion

			#region Public Implementation of IEnumerable

			public IEnumerator GetEnumerator()
			{
				if(_owner.Policy == null)
				{
					return EmptyEnumerator;
				}
			
				ArrayList tempList = new ArrayList();
				ArrayList returnList = new ArrayList();
			
				// The rules returned depend on the current authorization context, which is why a
				// context change triggers a refresh.
				foreach(ActionRule rule in _owner.Policy.GetDefinedActionRules(VisibleOption.Loose, EnabledOption.TrueOnly))
				{
					// Keeps each action once, in first-seen order; for example, rules for Save,
					// Save, Delete give Save, Delete. Contains compares with Equals.
					if(!tempList.Contains(rule.Action))
					{
						tempList.Add(rule.Action);
						returnList.Add(rule.Action);
					}
				}

				return returnList.GetEnumerator();
			}

			#endregion
		}
		
		#endregion
		
		#region Class ChangeableProperties

		private class ChangeableProperties : IEnumerable
		{
			#region Private Fields

			private PolicySimulationViewAdapter _owner;

			#endregion

			#region Constructor

			public ChangeableProperties(PolicySimulationViewAdapter owner)
			{
				_owner = owner;
			}

			#endregion

			#region Overrides

			public override string ToString()
			{
				return ResHelper.GetString("Info.ChangeableProperties");
			}
				
			#endregion

			#region Public Implementation of IEnumerable

			public IEnumerator GetEnumerator()
			{
				if(_owner.Policy == null)
				{
					return EmptyEnumerator;
				}
				
				ArrayList tempList = new ArrayList();
				ArrayList returnList = new ArrayList();
				
				foreach(PropertyRule rule in _owner.Policy.GetDefinedPropertyRules(VisibleOption.Loose, EnabledOption.TrueOnly))
				{
					// Same first-occurrence filtering as for actions, applied to each rule's
					// Property.
					if(!tempList.Contains(rule.Property))
					{
						tempList.Add(rule.Property);
						returnList.Add(rule.Property);
					}
				}

				return returnList.GetEnumerator();
			}

			#endregion
		}
		
		#endregion
	
		#region Private Fields

		private ExecutableActions _executableActions;
		private ChangeableProperties _changeableProperties;

		#endregion
		
		#region Constructor
		
		public PolicySimulationViewAdapter()
		{
            // Created once and kept; they hold this adapter and look up Policy lazily, so
            // assigning a new Policy needs no new children.
            _executableActions = new ExecutableActions(this);
			_changeableProperties = new ChangeableProperties(this);
		}
		
		#endregion

		#region Overrides

		public override string ToString() 
		{
			return ResHelper.GetString("Info.PolicySimulation");
		}
	
		#endregion

		#region Public Properties

		[Browsable(false)]
		public override QuabeTro.Constable.AuthorizationPolicy Policy 
		{
			get 
			{
				return base.Policy;
			}
			set 
			{
				// Detaching from the old policy first stops it from triggering refreshes of this
				// view; reassigning the same policy unsubscribes and resubscribes, so the handler
				// is never attached twice.
				if(base.Policy != null)
				{
					base.Policy.AuthorizationContextChanged -= new EventHandler(Policy_AuthorizationContextChanged);
				}

				base.Policy = value;

				if(base.Policy != null)
				{
					base.Policy.AuthorizationContextChanged += new EventHandler(Policy_AuthorizationContextChanged);
				}
			}
		}

		#endregion		

		#region Public Implementation of IEnumerable

		public IEnumerator GetEnumerator()
		{
			// The top level always has exactly these two nodes, even with no policy; the children
			// then yield nothing.
			return (new ArrayList(new object[]{_executableActions, _changeableProperties})).GetEnumerator();
		}

		#endregion

		#region Event Handlers

		private void Policy_AuthorizationContextChanged(object sender, EventArgs e)
		{
			// RefreshAdapterCache does nothing in this class; the visible effect comes from
			// OnRefreshAllViews.
			RefreshAdapterCache();
			OnRefreshAllViews();
		}

		#endregion	

		/// <summary>
		/// There is nothing to cache: both child lists are computed from the policy on every
		/// enumeration.
		/// </summary>
		protected override void RefreshAdapterCache()
		{
		}
	}
}
