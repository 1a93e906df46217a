/*
 * Presents an authorization policy grouped by state: the top level lists sorted states, and each
 * state lists the rules attached to it. Two view settings, ShowRuleTypes and
 * ShowOnlyStatesWithRules, filter which rules are gathered and whether states with none are
 * hidden. Each StateAdapter reads the owner's current filter whenever it gathers rules.
 * GetEnumerator rebuilds the state list and each state regathers its rules on every enumeration,
 * and changing either setting calls OnRefreshAllViews.
 */
using System;
using System.Collections;
using System.ComponentModel;
using QuabeTro.ComponentModel;
using QuabeTro.Constable.Design.TypeInfos;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Views
{
	#region Class GroupByStatePolicyViewAdapter		
	[TypeInfo(typeof(PolicyTypeInfo))]
	public class GroupByStatePolicyViewAdapter : PolicyViewAdapter, IEnumerable
	{
		#region Private Fields

		/// <summary>
		/// Defaults: states without matching rules are hidden, and both kinds of rules are shown.
		/// </summary>
		private bool _showOnlyStatesWithRules = true;
		private AuthorizationRuleType _showRuleTypes = AuthorizationRuleType.Both;
		/// <summary>
		/// Rebuilt by RefreshAdapterCache, which GetEnumerator calls before every use, so the list
		/// is never read stale.
		/// </summary>
		private ArrayList _stateAdapters;

		#endregion

		#region Class StateAdapter

		[TypeInfo(typeof(StateTypeInfo))]
		private class StateAdapter : IEnumerable, IChangeEventObserver
		{
			#region Private Fields

			/// <summary>
			/// Back-reference used to read the owner's current _showRuleTypes each time rules are
			/// gathered.
			/// </summary>
			private GroupByStatePolicyViewAdapter _owner;
			private ArrayList _rules;
			private State _state;
	
			#endregion

			#region Constructor

			public StateAdapter(GroupByStatePolicyViewAdapter owner, State state)
			{
				_owner = owner;
				_state = state;
			}

			#endregion

			#region Public Implementation of IEnumerable
	
			public IEnumerator GetEnumerator()
			{
				// Rules are regathered on each enumeration so they follow changes to the policy
				// and to ShowRuleTypes.
				RefreshRules();
				
				return _rules.GetEnumerator();
			}

			#endregion

			private void RefreshRules()
			{
				// A new list is made first, so a detached state leaves _rules empty rather than
				// null or holding earlier rules.
				_rules = new ArrayList();

				if(_state.Owner == null || _state.Owner.Policy == null)
				{
					return;
				}

				// adding state action rules
				if(_owner._showRuleTypes == AuthorizationRuleType.ActionRules ||
					_owner._showRuleTypes == AuthorizationRuleType.Both)
				{
					foreach(ActionRule rule in _state.Owner.Policy.ActionRules)
					{
						// Matches rules of this state for any role; this loop runs only when
						// ShowRuleTypes is ActionRules or Both, and any other value skips it.
						if(rule.State == _state)
						{
							_rules.Add(rule);
						}
					}
				}

				// adding state property rules
				if(_owner._showRuleTypes == AuthorizationRuleType.PropertyRules ||
					_owner._showRuleTypes == AuthorizationRuleType.Both)
				{
					foreach(PropertyRule rule in _state.Owner.Policy.PropertyRules)
					{
						// With ShowRuleTypes set to ActionRules this loop is skipped, so a state
						// that has only property rules ends with an empty list.
						if(rule.State == _state)
						{
							_rules.Add(rule);
						}
					}
				}
			}

			public int RulesCount
			{
				get
				{
					// Recounts under the current filter; RefreshAdapterCache uses the count to
					// decide whether to hide the state.
					RefreshRules();

					return _rules.Count;				
				}
			}

			#region Overrides
			
			public override string ToString() 
			{
				return _state.ToString(); // this is for PropertyGrid purpose only!				
			}
			
			#endregion
			
			#region IChangeEventObserver implementation
			
			object[] IChangeEventObserver.ObservedCollectionChangeSenders
			{
				get 
				{
					if(_state.Owner == null || _state.Owner.Policy == null)
					{
						return null;
					}

					return DesignHelper.GetObjectArray(_state.Owner.Policy.ActionRules, _state.Owner.Policy.PropertyRules);
				}
			}

			object[] IChangeEventObserver.ObservedPropertyChangeSenders 
			{
				get 
				{
					return DesignHelper.GetObjectArray(_state);
				}
			}

			#endregion
		}
		
		#endregion
		
		#region Properties

		[Description("Indicates whether you want to view all states, or only states with associated authorization rules.")]
		[Category("View")]
		public bool ShowOnlyStatesWithRules
		{
			get 
			{
				return _showOnlyStatesWithRules;
			}
			set 
			{
				_showOnlyStatesWithRules = value;
				// This setting changes which states appear, so every view is asked to refresh.
				OnRefreshAllViews();
			}
		}

		[Description("Indicates what kind of authorization rules you want to view.")]
		[Category("View")]
		public AuthorizationRuleType ShowRuleTypes
		{
			get 
			{
				return _showRuleTypes;
			}
			set 
			{
				_showRuleTypes = value;
				OnRefreshAllViews();
			}
		}

		#endregion
		
		#region Overridden Behavior
		
		protected override void RefreshAdapterCache()
		{
			// in case policy is null, returning empty collection
			if(Policy == null)
			{
				// An empty list keeps GetEnumerator working when no policy is set.
				_stateAdapters = new ArrayList();
				
				return;
			}

			// sort states
			ArrayList states = new ArrayList(Policy.States);
			states.Sort();
			_stateAdapters = new ArrayList(states.Count);

			StateAdapter adapter;
			foreach(State state in states)
			{
				adapter = new StateAdapter(this, state);
				// Example: with ShowOnlyStatesWithRules true and ShowRuleTypes ActionRules, a
				// state having only property rules has RulesCount 0 and is left out; with
				// ShowOnlyStatesWithRules false the count is never evaluated and every state is
				// kept.
				if(!_showOnlyStatesWithRules || adapter.RulesCount > 0)
				{
					_stateAdapters.Add(adapter);
				}
			}
		}
		
		#endregion
		
		#region Overrides

		public override string ToString() 
		{
			return "Group By States"; // this is for PropertyGrid purpose only!
		}

		public override object[] ObservedCollectionChangeSenders
		{
			get 
			{
				// The top level depends only on the set of states; rule changes are observed by
				// each StateAdapter.
				return DesignHelper.GetObjectArray(Policy == null ? null : Policy.States);
			}
		}

		#endregion
		
		#region Public Implementation of IEnumerable

		public IEnumerator GetEnumerator()
		{
			RefreshAdapterCache();

			// returning collection of state adapters
			return _stateAdapters.GetEnumerator();	
		}

		#endregion
	}

	#endregion
}
