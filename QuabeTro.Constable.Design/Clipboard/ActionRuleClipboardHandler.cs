using System.Collections;

using QuabeTro.Constable.Design;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Clipboard
{
	/// <summary>
	/// Provides the clipboard handler for the <see cref="ActionRule"/> objects.
	/// Allows for rules to be cut, copied and pasted onto policies, prompting the user for
	/// creation of additional objects if necessary.
	/// </summary>
	public class ActionRuleClipboardHandler : RuleBaseClipboardHandler
	{
		/// <summary>
		/// Validates the pasted instance.
		/// </summary>
		/// <param name="instance"></param>
		protected override void ValidateInstance(object instance)
		{
			// The base check runs first because it also covers null; this override only narrows
			// the accepted type to ActionRule.
			base.ValidateInstance(instance);

			ValidationHelper.ValidateRequiredArgumentType(typeof (ActionRule), instance.GetType());
		}

        /// <summary>
        /// Returns the list that owns the given instances.
        /// </summary>
        /// <param name="policy">The policy to get the list from.</param>
        /// <returns></returns>
        protected override IList GetOwningList(AuthorizationPolicy policy)
        {
            // Rules cut through this handler are taken from, and checked against, the policy's
            // ActionRules list.
            return policy.ActionRules;
        }
	}
}
