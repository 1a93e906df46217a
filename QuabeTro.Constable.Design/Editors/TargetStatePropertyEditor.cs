namespace QuabeTro.Constable.Design.Editors
{
	using QuabeTro.Constable.Model;

	/// <summary>
	/// TargetStatePropertyEditor
	/// </summary>
	public class TargetStatePropertyEditor : RuleBasePropertyEditor
	{
		/// <summary>
		/// GetNamedObject
		/// </summary>
		public override NamedObjectBase GetNamedObject(RuleBase rule)
		{
			// Returns the target state. Rules that are not ActionRule are not handled here.
			ActionRule actionRule = rule as ActionRule;
			return actionRule.TargetState;
		}
	}
}
