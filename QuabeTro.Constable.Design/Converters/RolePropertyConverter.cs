/*
 * Supplies the rule's Role as the object whose owning collection the base converter searches.
 */
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Converters
{
	public class RolePropertyConverter : RuleBasePropertyConverter
	{
		public override QuabeTro.Constable.Model.NamedObjectBase GetNamedObject(QuabeTro.Constable.Model.RuleBase rule)
		{
			return rule.Role;
		}
	}
}
