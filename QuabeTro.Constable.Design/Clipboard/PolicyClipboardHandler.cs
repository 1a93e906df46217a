using System.Windows.Forms;

using QuabeTro.Constable.Model;

using QuabeTro.Design.Clipboard;

namespace QuabeTro.Constable.Design.Clipboard
{
	/// <summary>
	/// Provides a clipboard handler for the <see cref="AuthorizationPolicy"/> objects.
	/// Allows for a policy to be pasted (in place of dragging), prompting the user whether the policy
	/// should be opened in a new window or overwrite the current one.
	/// </summary>
    public class PolicyClipboardHandler : ClipboardHandler
    {
		/// <summary>
		/// Veto the cut operation.
		/// </summary>
		/// <param name="instance"></param>
		/// <returns></returns>
		public override bool CanCut(object instance)
		{
			// Policies cannot be cut, only copied and pasted.
			return false;
		}

		/// <summary>
		/// Do nothing (veto is not used).
		/// </summary>
		/// <param name="instance"></param>
		public override void CutPerformed(object instance)
		{
		}

		/// <summary>
		/// Overridden to always prompt the user.
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="target"></param>
		/// <param name="willPromptUser"></param>
		/// <returns></returns>
        public override bool CanPaste(object instance, object target, ref bool willPromptUser)
        {
            // Pasting a policy always asks whether to open it, so willPromptUser is forced to true
            // whatever the base returns.
            bool canPaste = base.CanPaste(instance, target, ref willPromptUser);
            willPromptUser = true;
            return canPaste;
        }

		/// <summary>
		/// Opens a new workspace with the given instance (prompting the user).
		/// </summary>
		/// <param name="instance">A policy instance (used to open a new workspace).</param>
		/// <param name="target">This argument is not used.</param>
        public override void Paste(object instance, object target)
        {
            // Here the instance must be the policy itself; the target argument is never read.
            ValidationHelper.ValidateNotNullArgument(instance, "instance");
            ValidationHelper.ValidateRequiredArgumentType(typeof(AuthorizationPolicy), instance.GetType());

            AuthorizationPolicy policy = (AuthorizationPolicy)instance;

            string message = ResHelper.GetString("Info.PromptForPastePolicy");

            DialogResult result = MessageBox.Show(message, DesignHelper.DesignerWindowCaption, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            // Any answer other than Yes, including closing the box, cancels the paste without
            // changing anything.
            if (result != DialogResult.Yes)
                return;

            // The pasted policy is opened in a new designer window instead of being merged into
            // the target.
            DesignHelper.ShowNewPolicyWindow(policy, true);
        }
    }
}
