using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using QuabeTro.ComponentModel;
using QuabeTro.Constable.Model;
using Action = QuabeTro.Constable.Model.Action;

namespace QuabeTro.Constable
{
	/// <summary>
	/// An authorization policy: roles, states, actions, properties and the rules that join them.
	/// With CurrentState and the current user's roles it answers what that user may do now.
	/// Changes anywhere in it are raised by its InstanceChanged with their original sender.
	/// </summary>
	[Serializable]
	public class AuthorizationPolicy : NamedObjectBase
	{
		private RoleCollection _roles;
		private StateCollection _states;
		private ActionCollection _actions;
		private PropertyCollection _properties;
		private ActionRuleCollection _actionRules;
		private PropertyRuleCollection _propertyRules;
		private State _currentState;

		[field: NonSerialized]
		public event EventHandler AuthorizationContextChanged;
		/// <summary>
		/// Asks who is a member of a role; unanswered, the thread's principal decides.
		/// </summary>
		[field: NonSerialized]
		public event ResolveRoleMembershipEventHandler ResolveRoleMembership;

		public AuthorizationPolicy() : this("Policy")
		{
		}

		public AuthorizationPolicy(string id) : base(id)
		{
			_roles = new RoleCollection(new PolicyCollectionUpdater(this));
			_states = new StateCollection(new PolicyCollectionUpdater(this));
			_actions = new ActionCollection(new PolicyCollectionUpdater(this));
			_properties = new PropertyCollection(new PolicyCollectionUpdater(this));
			_actionRules = new ActionRuleCollection(new PolicyCollectionUpdater(this));
			_propertyRules = new PropertyRuleCollection(new PolicyCollectionUpdater(this));
			HookCollections(new StreamingContext());
		}

		[Browsable(false)]
		[ExpandableProperty(true, 0)]
		public RoleCollection Roles
		{
			get { return _roles; }
		}

		[Browsable(false)]
		[ExpandableProperty(true, 1)]
		public StateCollection States
		{
			get { return _states; }
		}

		[Browsable(false)]
		[ExpandableProperty(true, 2)]
		public ActionCollection Actions
		{
			get { return _actions; }
		}

		[Browsable(false)]
		[ExpandableProperty(true, 3)]
		public PropertyCollection Properties
		{
			get { return _properties; }
		}

		[Browsable(false)]
		[ExpandableProperty(true, 4)]
		public ActionRuleCollection ActionRules
		{
			get { return _actionRules; }
		}

		[Browsable(false)]
		[ExpandableProperty(true, 5)]
		public PropertyRuleCollection PropertyRules
		{
			get { return _propertyRules; }
		}

		/// <summary>
		/// The state of the protected object, which selects the rules that apply; null applies
		/// none. It is not part of the policy's definition, so setting it raises only
		/// AuthorizationContextChanged.
		/// </summary>
		[Browsable(false)]
		public State CurrentState
		{
			get { return _currentState; }
			set
			{
				_currentState = value;
				RaiseAuthorizationContextChangedEvent();
			}
		}

		public void RaiseAuthorizationContextChangedEvent()
		{
			if (AuthorizationContextChanged != null)
			{
				AuthorizationContextChanged(this, EventArgs.Empty);
			}
		}

		public bool IsActionExecutable(Action action)
		{
			return FindExecutableRule(action) != null;
		}

		/// <summary>
		/// False for an Id that no action has.
		/// </summary>
		public bool IsActionExecutable(string actionId)
		{
			Action action = _actions[actionId];
			return action != null && IsActionExecutable(action);
		}

		public bool IsPropertyChangeable(Property property)
		{
			foreach (PropertyRule rule in _propertyRules)
			{
				if (rule.Property == property && rule.IsEnabled && IsApplicable(rule))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Moves CurrentState to the target state of the first rule that lets the user execute the action.
		/// </summary>
		public void ExecuteAction(Action action)
		{
			ActionRule rule = FindExecutableRule(action);
			if (rule == null)
			{
				throw new InvalidOperationException(string.Format(
					"The action '{0}' cannot be executed by the current user in the state '{1}'.", action, _currentState));
			}
			this.CurrentState = rule.TargetState;
		}

		public ActionRuleCollection GetDefinedActionRules(VisibleOption visibleOption, EnabledOption enabledOption)
		{
			ActionRuleCollection result = new ActionRuleCollection(new ReadOnlyStandaloneCollectionUpdater());
			FillDefinedRules(_actionRules, result, visibleOption, enabledOption);
			return result;
		}

		public PropertyRuleCollection GetDefinedPropertyRules(VisibleOption visibleOption, EnabledOption enabledOption)
		{
			PropertyRuleCollection result = new PropertyRuleCollection(new ReadOnlyStandaloneCollectionUpdater());
			FillDefinedRules(_propertyRules, result, visibleOption, enabledOption);
			return result;
		}

		private void FillDefinedRules(ObjectCollectionBase rules, ObjectCollectionBase result, VisibleOption visibleOption, EnabledOption enabledOption)
		{
			foreach (RuleBase rule in rules)
			{
				if ((visibleOption == VisibleOption.Loose || rule.IsVisible)
					&& (enabledOption == EnabledOption.Enabled || rule.IsEnabled)
					&& IsApplicable(rule))
				{
					result.InsertCore(result.Count, rule);
				}
			}
		}

		private ActionRule FindExecutableRule(Action action)
		{
			foreach (ActionRule rule in _actionRules)
			{
				if (rule.Action == action && rule.IsEnabled && IsApplicable(rule))
				{
					return rule;
				}
			}
			return null;
		}

		/// <summary>
		/// A rule applies when it is for the current state and the user is a member of its role.
		/// </summary>
		private bool IsApplicable(RuleBase rule)
		{
			return _currentState != null && rule.State == _currentState && rule.Role != null && IsRoleMember(rule.Role);
		}

		private bool IsRoleMember(Role role)
		{
			ResolveRoleMembershipEventArgs e = new ResolveRoleMembershipEventArgs(role);
			if (ResolveRoleMembership != null)
			{
				ResolveRoleMembership(this, e);
			}
			if (e.IsResolved)
			{
				return e.IsRoleMember;
			}
			return Thread.CurrentPrincipal != null && Thread.CurrentPrincipal.IsInRole(role.Id);
		}

		[OnDeserialized]
		private void HookCollections(StreamingContext context)
		{
			ObjectCollectionBase[] collections = { _roles, _states, _actions, _properties, _actionRules, _propertyRules };
			foreach (ObjectCollectionBase collection in collections)
			{
				collection.InstanceChanging += new ChangeEventHandler(this.RaiseChangingEvent);
				collection.InstanceChanged += new ChangeEventHandler(this.PropagateChangedEvent);
			}
		}
	}
}
