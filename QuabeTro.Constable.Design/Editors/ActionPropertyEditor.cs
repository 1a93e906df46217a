/*
 * Makes the rule drop-down editor offer actions by giving it the action of an action rule as the
 * current object.
 */
namespace QuabeTro.Constable.Design.Editors
{
	using System;

	using QuabeTro.Constable.Model;

	/// <summary>
	/// ActionPropertyEditor
	/// </summary>
	public class ActionPropertyEditor : RuleBasePropertyEditor
	{
		/// <summary>
		/// GetNamedObject
		/// </summary>
		public override NamedObjectBase GetNamedObject(RuleBase rule)
		{
			ActionRule actionRule = rule as ActionRule;
			return actionRule.Action;
		}
	}
}
