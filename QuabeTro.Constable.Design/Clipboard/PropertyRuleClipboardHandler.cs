using System.Collections;

using QuabeTro.Constable.Design;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Clipboard
{
	/// <summary>
	/// Provides the clipboard handler for the <see cref="PropertyRule"/> objects.
	/// Allows for rules to be cut, copied and pasted onto policies, prompting the user for
	/// creation of additional objects if necessary.
	/// </summary>
	public class PropertyRuleClipboardHandler : RuleBaseClipboardHandler
	{
		/// <summary>
		/// Validates the pasted instance.
		/// </summary>
		/// <param name="instance"></param>
		protected override void ValidateInstance(object instance)
		{
			// The base check covers null and RuleBase; this override narrows the accepted type to
			// PropertyRule.
			base.ValidateInstance(instance);

			ValidationHelper.ValidateRequiredArgumentType(typeof(PropertyRule), instance.GetType());
		}

        /// <summary>
        /// Returns the list that owns the instance.
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        protected override IList GetOwningList(AuthorizationPolicy policy)
        {
            // Rules cut through this handler are taken from the policy's PropertyRules list.
            return policy.PropertyRules;
        }
    }
}
