using System.Collections;
using System.Windows.Forms;

using QuabeTro.Constable.Model;
using QuabeTro.Constable.Design.Forms;

using QuabeTro.Design.Clipboard;

namespace QuabeTro.Constable.Design.Clipboard
{
	/// <summary>
	/// Provides a base for the clipboard methods that deal with <see cref="RuleBase"/> objects.
	/// </summary>
	public abstract class RuleBaseClipboardHandler : ClipboardHandler
	{
		/// <summary>
		/// Overrides the base method to always present a prompt form when the rule is being pasted.
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="target"></param>
		/// <param name="willPromptUser"></param>
		/// <returns></returns>
		public override bool CanPaste(object instance, object target, ref bool willPromptUser)
		{
			// The base result is kept, but willPromptUser is forced to true because pasting a rule
			// always opens PasteRuleForm.
			bool canPaste = base.CanPaste(instance, target, ref willPromptUser);
			willPromptUser = true;
			return canPaste;
		}


		/// <summary>
		/// Pastes the given instance (which must be a <see cref="RuleBase"/>) to the given policy.
		/// </summary>
		/// <param name="instance">The instance to paste.</param>
		/// <param name="target">The policy to paste the instance to.</param>
        public override void Paste(object instance, object target)
        {
            // validate parameters
            this.ValidateInstance(instance);
            // The target is checked before the dialog is shown, so an invalid target never opens a
            // form.
            this.ValidateTargetPolicy(target);

            RuleBase rule = (RuleBase)instance;
            AuthorizationPolicy policy = (AuthorizationPolicy)target;

            // The form is created inside a using block so it is disposed whatever ShowDialog
            // returns. Pasting is left to the form, so a cancelled dialog adds nothing.
            using (PasteRuleForm form = new PasteRuleForm(rule, policy, null))
            {
                form.Text = ResHelper.GetString("Info.PasteRuleDialogCaption",
                    DesignHelper.GetTypeDisplayName(rule));
                // The leading ampersand makes the next character of the label a keyboard mnemonic
                // in Windows Forms.
                form.ProtectedObjectLabel =
                    "&" + DesignHelper.GetTypeDisplayName(rule.ProtectedObject);

                // The dialog result is ignored here, so any change to the policy has to be made by
                // the form itself.
                form.ShowDialog();
            }
        }

		/// <summary>
		/// Removes the cut instance from the clipboard.
		/// </summary>
		/// <param name="instance"></param>
        public override void CutPerformed(object instance)
        {
            ValidateInstance(instance);

            // The rule is removed from the list of the policy that owns it now, which is found
            // through its internal owner collection.
            GetOwningList(DesignHelper.GetInternalOwner((ObjectBase)instance).Policy).Remove(instance);
        }

		/// <summary>
		/// Validates the pasted instance.
		/// </summary>
		/// <param name="instance"></param>
		protected virtual void ValidateInstance(object instance)
		{
			ValidationHelper.ValidateNotNullArgument(instance, "instance");
			ValidationHelper.ValidateRequiredArgumentType(typeof (RuleBase), instance.GetType());
		}


		/// <summary>
		/// Validates the target instance.
		/// </summary>
		protected virtual void ValidateTargetPolicy(object target)
		{
			ValidationHelper.ValidateNotNullArgument(target, "target");
			ValidationHelper.ValidateRequiredArgumentType(typeof(AuthorizationPolicy), target.GetType());
		}

        /// <summary>
        /// Returns the list that owns the instances.
        /// </summary>
        /// <param name="policy">The policy to get list from.</param>
        /// <returns></returns>
        protected abstract IList GetOwningList(AuthorizationPolicy policy);
	}
}
