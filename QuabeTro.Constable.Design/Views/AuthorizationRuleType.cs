/*
 * Selects action rules, property rules or both kinds of authorization rule.
 */
namespace QuabeTro.Constable.Design.Views
{
	public enum AuthorizationRuleType
	{
		Both,
		ActionRules,
		PropertyRules
	}
}
