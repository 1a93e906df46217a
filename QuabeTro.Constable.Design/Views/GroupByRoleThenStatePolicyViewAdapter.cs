/*
 * Presents an authorization policy as a three-level tree: roles, then every state under each role,
 * then the action and property rules that belong to that role-state pair. The outer adapter yields
 * a RoleAdapter per sorted role; each RoleAdapter yields a RoleStateAdapter per sorted state of
 * the role's policy; each RoleStateAdapter filters the policy's rule collections. Every level
 * builds a new list on each enumeration, so it reflects the policy as it is at that moment. The
 * nested adapters reach the policy through _role.Owner.Policy, not through the outer adapter.
 */
using System;
using System.Collections;
using QuabeTro.ComponentModel;
using QuabeTro.Constable.Design.TypeInfos;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Views
{
	#region Class GroupByRoleThenStatePolicyViewAdapter		
	[TypeInfo(typeof(PolicyTypeInfo))]
	public class GroupByRoleThenStatePolicyViewAdapter : PolicyViewAdapter, IEnumerable
	{
		#region Class RoleAdapter

		[TypeInfo(typeof(RoleTypeInfo))]
		private class RoleAdapter : IEnumerable, IChangeEventObserver
		{
			#region Private Fields

			private Role _role;

			#endregion

			#region Constructor

			public RoleAdapter(Role role)
			{
				_role = role;
			}

			#endregion
			
			#region IChangeEventObserver implementation
			
			object[] IChangeEventObserver.ObservedCollectionChangeSenders
			{
				get 
				{
					// A role not attached to a policy observes no collections; otherwise its
					// children are one per state, so the policy's States collection is what it
					// depends on.
					if(_role.Owner == null || _role.Owner.Policy == null)
					{
						return null;
					}

					return DesignHelper.GetObjectArray(_role.Owner.Policy.States);
				}
			}

			object[] IChangeEventObserver.ObservedPropertyChangeSenders 
			{
				get 
				{
					return DesignHelper.GetObjectArray(_role);
				}
			}

			#endregion
	
			#region Public Implementation of IEnumerable

			public IEnumerator GetEnumerator()
			{
				// A detached role (no Owner or no Owner.Policy) yields no children instead of
				// failing on the null.
				if(_role.Owner == null || _role.Owner.Policy == null)
				{
					return EmptyEnumerator;
				}
			
				// sort states
				ArrayList states = new ArrayList(_role.Owner.Policy.States);
				// Sorting a copy leaves the policy's own collection untouched; ArrayList.Sort
				// orders by the elements' IComparable implementation, so the child order follows
				// State's comparison.
				states.Sort();
				
				ArrayList adapter = new ArrayList(states.Count);

				foreach(State state in states)
				{
					// Every role gets a node for every state, even when the pair has no rules; for
					// example, 2 roles and 3 states show the same 3 state nodes under each role.
					adapter.Add(new RoleStateAdapter(_role, state));
				}
			
				return adapter.GetEnumerator();
			}

			#endregion

			#region Overrides
			
			public override string ToString() 
			{
				return _role.ToString(); // this is for PropertyGrid purpose only!				
			}
			#endregion
		}
			
		#endregion
		
		#region Class RoleStateAdapter
		
		[TypeInfo(typeof(StateTypeInfo))]
		private class RoleStateAdapter : IEnumerable, IChangeEventObserver
		{
			#region Private Fields

			private Role _role;
			private State _state;
	
			#endregion

			#region Constructor

			public RoleStateAdapter(Role role, State state)
			{
				_role = role;
				_state = state;
			}

			#endregion
			
			#region IChangeEventObserver implementation
			
			object[] IChangeEventObserver.ObservedCollectionChangeSenders
			{
				get 
				{
					if(_role.Owner == null || _role.Owner.Policy == null)
					{
						return null;
					}

					// The children are rules, so both rule collections of the policy are observed,
					// not the states.
					return DesignHelper.GetObjectArray(_role.Owner.Policy.ActionRules, _role.Owner.Policy.PropertyRules);
				}
			}

			object[] IChangeEventObserver.ObservedPropertyChangeSenders 
			{
				get 
				{
					return DesignHelper.GetObjectArray(_state, _role);
				}
			}

			#endregion
	
            #region Public Implementation of IEnumerable

			public IEnumerator GetEnumerator()
			{
				if(_role.Owner == null || _role.Owner.Policy == null)
				{
					return EmptyEnumerator;
				}

				ArrayList result = new ArrayList();
				
				// adding only role-state authorization rules
				foreach(ActionRule rule in _role.Owner.Policy.ActionRules)
				{
					// A rule is listed only when both its Role and its State equal this pair;
					// action rules come first, then property rules, each in the policy's own
					// collection order.
					if(rule.Role == _role && rule.State == _state)
					{
						result.Add(rule);
					}
				}
				
				foreach(PropertyRule rule in _role.Owner.Policy.PropertyRules)
				{
					if(rule.Role == _role && rule.State == _state)
					{
						result.Add(rule);
					}
				}
				
				return result.GetEnumerator();
			}

			#endregion

			#region Overrides
			
			public override string ToString() 
			{
				return _state.ToString(); // this is for PropertyGrid purpose only!
			}

			#endregion
		}
		
		#endregion		

		#region Overrides

		public override string ToString() 
		{
			return "Group By Roles, Then States"; // this is for PropertyGrid purpose only!
		}

		public override object[] ObservedCollectionChangeSenders
		{
			get 
			{
				// The top level depends only on the set of roles; with no policy, null is passed
				// to GetObjectArray.
				return DesignHelper.GetObjectArray(Policy == null ? null : Policy.Roles);
			}
		}

		#endregion
		
		#region Public Implementation of IEnumerable

		public IEnumerator GetEnumerator()
		{
			// in case policy is null, returning empty collection	
			if(Policy == null)
			{
				return EmptyEnumerator;
			}

			// sort roles
			ArrayList roles = new ArrayList(Policy.Roles);
			// Roles are sorted by their own comparison, which sets the order of the top-level
			// nodes.
			roles.Sort();

			ArrayList adapter = new ArrayList(roles.Count);

			foreach(Role role in roles)
			{
				// creating view for roles states
				adapter.Add(new RoleAdapter(role));
			}

			return adapter.GetEnumerator();
		}

		#endregion
	}

	#endregion
}
