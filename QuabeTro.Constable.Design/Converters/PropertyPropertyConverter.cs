/*
 * Supplies the rule's Property for the base converter's lookup; the rule passed in is expected to
 * be a PropertyRule.
 */
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Converters
{
	public class PropertyPropertyConverter : RuleBasePropertyConverter
	{
		public override QuabeTro.Constable.Model.NamedObjectBase GetNamedObject(QuabeTro.Constable.Model.RuleBase rule)
		{
			PropertyRule propertyRule = rule as PropertyRule;
			return propertyRule.Property;
		}
	}
}
