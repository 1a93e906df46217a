/*
 * Supplies the rule's Action for the base converter's lookup; the rule passed in is expected to be
 * an ActionRule.
 */
using System;

using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Converters
{
	public class ActionPropertyConverter : RuleBasePropertyConverter
	{
		public override QuabeTro.Constable.Model.NamedObjectBase GetNamedObject(QuabeTro.Constable.Model.RuleBase rule)
		{
			ActionRule actionRule = rule as ActionRule;
			return actionRule.Action;
		}
	}
}
