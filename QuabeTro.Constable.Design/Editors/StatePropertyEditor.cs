namespace QuabeTro.Constable.Design.Editors
{
	using QuabeTro.Constable.Model;

	/// <summary>
	/// StatePropertyEditor
	/// </summary>
	public class StatePropertyEditor : RuleBasePropertyEditor
	{
		/// <summary>
		/// GetNamedObject
		/// </summary>
		public override NamedObjectBase GetNamedObject(RuleBase rule)
		{
			// Returns the rule's state. This is available on every RuleBase.
			return rule.State;
		}
	}
}
