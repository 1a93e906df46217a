/*
 * Makes the rule drop-down editor offer properties by giving it the property of a property rule as
 * the current object.
 */
namespace QuabeTro.Constable.Design.Editors
{
	using QuabeTro.Constable.Model;

	/// <summary>
	/// PropertyPropertyEditor
	/// </summary>
	public class PropertyPropertyEditor : RuleBasePropertyEditor
	{
		/// <summary>
		/// GetNamedObject
		/// </summary>
		public override NamedObjectBase GetNamedObject(RuleBase rule)
		{
			PropertyRule propertyRule = rule as PropertyRule;
			return propertyRule.Property;
		}
	}
}
