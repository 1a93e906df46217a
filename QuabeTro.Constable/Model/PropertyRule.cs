/*
 * A rule that lets a role see and change one Property while the protected object is in a State.
 * Both constructors pass role, state and flags to RuleBase. ProtectedObject returns the same field
 * that Property exposes, so RuleBase members such as ToString show the property.
 */
using System;
using System.ComponentModel;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// In State, a member of Role may see and change Property.
	/// </summary>
	[Serializable]
	public class PropertyRule : RuleBase
	{
		private Property _property;

		/// <summary>
		/// Without flags, the rule grants a visible, enabled property.
		/// </summary>
		public PropertyRule(Property property, Role role, State state) : this(property, role, state, true, true)
		{
		}

		public PropertyRule(Property property, Role role, State state, bool isVisible, bool isEnabled) : base(role, state, isVisible, isEnabled)
		{
			_property = property;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter("QuabeTro.Constable.Design.Converters.PropertyPropertyConverter, QuabeTro.Constable.Design")]
		[Editor("QuabeTro.Constable.Design.Editors.PropertyPropertyEditor, QuabeTro.Constable.Design", EditorBaseTypeName)]
		public Property Property
		{
			get { return _property; }
			// Goes through the base SetProperty, like the other settable rule members.
			set { SetProperty(ref _property, value, "Property"); }
		}

		public override NamedObjectBase ProtectedObject
		{
			get { return _property; }
		}
	}
}
