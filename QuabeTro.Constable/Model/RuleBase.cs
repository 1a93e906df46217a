using System;
using System.ComponentModel;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// Grants members of Role something on the protected object while it is in State.
	/// </summary>
	[Serializable]
	public abstract class RuleBase : ObjectBase
	{
		internal const string EditorBaseTypeName = "System.Drawing.Design.UITypeEditor, System.Drawing";

		private Role _role;
		private State _state;
		private bool _isVisible;
		private bool _isEnabled;

		protected RuleBase(Role role, State state, bool isVisible, bool isEnabled)
		{
			_role = role;
			_state = state;
			_isVisible = isVisible;
			_isEnabled = isEnabled;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter("QuabeTro.Constable.Design.Converters.RolePropertyConverter, QuabeTro.Constable.Design")]
		[Editor("QuabeTro.Constable.Design.Editors.RolePropertyEditor, QuabeTro.Constable.Design", EditorBaseTypeName)]
		public Role Role
		{
			get { return _role; }
			set { SetProperty(ref _role, value, "Role"); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter("QuabeTro.Constable.Design.Converters.StatePropertyConverter, QuabeTro.Constable.Design")]
		[Editor("QuabeTro.Constable.Design.Editors.StatePropertyEditor, QuabeTro.Constable.Design", EditorBaseTypeName)]
		public State State
		{
			get { return _state; }
			set { SetProperty(ref _state, value, "State"); }
		}

		/// <summary>
		/// Whether the granted item is shown to the user at all.
		/// </summary>
		[DefaultValue(true)]
		public bool IsVisible
		{
			get { return _isVisible; }
			set { SetProperty(ref _isVisible, value, "IsVisible"); }
		}

		/// <summary>
		/// Whether the granted item may be used; a disabled rule grants nothing.
		/// </summary>
		[DefaultValue(true)]
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { SetProperty(ref _isEnabled, value, "IsEnabled"); }
		}

		/// <summary>
		/// The action or property the rule grants.
		/// </summary>
		[Browsable(false)]
		public abstract NamedObjectBase ProtectedObject { get; }

		public override string ToString()
		{
			return string.Format("{0}: {1} @ {2}", ProtectedObject, _role, _state);
		}
	}
}
