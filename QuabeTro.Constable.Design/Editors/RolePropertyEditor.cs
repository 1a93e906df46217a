/*
 * Makes the rule drop-down editor offer roles, starting from the role that any rule holds.
 */
namespace QuabeTro.Constable.Design.Editors
{
	using QuabeTro.Constable.Model;

	/// <summary>
	/// RolePropertyEditor
	/// </summary>
	public class RolePropertyEditor : RuleBasePropertyEditor
	{
		/// <summary>
		/// GetNamedObject
		/// </summary>
		public override NamedObjectBase GetNamedObject(RuleBase rule)
		{
			return rule.Role;
		}
	}
}
