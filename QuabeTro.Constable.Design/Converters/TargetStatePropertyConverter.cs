/*
 * Supplies the property converter with the target state of an action rule, reading it from the
 * general rule it receives.
 */
namespace QuabeTro.Constable.Design.Converters
{
	using QuabeTro.Constable.Model;

	/// <summary>
	/// TargetStatePropertyConverter
	/// </summary>
	public class TargetStatePropertyConverter : RuleBasePropertyConverter
	{
		/// <summary>
		/// GetNamedObject
		/// </summary>
		public override NamedObjectBase GetNamedObject(RuleBase rule)
		{
			ActionRule actionRule = rule as ActionRule;
			return actionRule.TargetState;
		}
	}
}
