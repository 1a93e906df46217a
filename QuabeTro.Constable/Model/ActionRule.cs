/*
 * Joins an action to a role and a state, and names the state the object moves to when the action
 * is executed; ExecuteAction in AuthorizationPolicy sets CurrentState to the TargetState of the
 * first applicable rule.
 */
using System;
using System.ComponentModel;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// In State, a member of Role may execute Action, which moves the object to TargetState.
	/// </summary>
	[Serializable]
	public class ActionRule : RuleBase
	{
		private Action _action;
		private State _targetState;

		/// <summary>
		/// The loader calls this four-argument constructor, so a loaded rule starts visible and
		/// enabled until its saved properties are set.
		/// </summary>
		public ActionRule(Action action, Role role, State state, State targetState) : this(action, role, state, targetState, true, true)
		{
		}

		public ActionRule(Action action, Role role, State state, State targetState, bool isVisible, bool isEnabled) : base(role, state, isVisible, isEnabled)
		{
			_action = action;
			_targetState = targetState;
		}

		/// <summary>
		/// Hidden keeps Action out of the saved properties; the loader writes it as an attribute
		/// holding the action's Id and passes it as a constructor argument.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter("QuabeTro.Constable.Design.Converters.ActionPropertyConverter, QuabeTro.Constable.Design")]
		[Editor("QuabeTro.Constable.Design.Editors.ActionPropertyEditor, QuabeTro.Constable.Design", EditorBaseTypeName)]
		public Action Action
		{
			get { return _action; }
			set { SetProperty(ref _action, value, "Action"); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter("QuabeTro.Constable.Design.Converters.TargetStatePropertyConverter, QuabeTro.Constable.Design")]
		[Editor("QuabeTro.Constable.Design.Editors.TargetStatePropertyEditor, QuabeTro.Constable.Design", EditorBaseTypeName)]
		public State TargetState
		{
			get { return _targetState; }
			set { SetProperty(ref _targetState, value, "TargetState"); }
		}

		/// <summary>
		/// The action is the object this rule protects.
		/// </summary>
		public override NamedObjectBase ProtectedObject
		{
			get { return _action; }
		}

		public override string ToString()
		{
			return base.ToString() + " -> " + _targetState;
		}
	}
}
