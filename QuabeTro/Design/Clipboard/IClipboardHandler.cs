/*
 * Declares per-instance clipboard hooks: the Can* queries decide whether an operation is allowed,
 * the *Performed methods report a finished cut or copy, and Paste puts an instance onto a target.
 */
namespace QuabeTro.Design.Clipboard
{
	/// <summary>
	/// Handles clipboard operations (cut/copy/paste).
	/// </summary>
	public interface IClipboardHandler
	{
		#region Cut/Copy

		bool CanCopy(object instance);

		bool CanCut(object instance);

		void CopyPerformed(object instance);

		void CutPerformed(object instance);

		#endregion

		#region Paste

		bool CanPaste(object instance, object target, ref bool willPromptUser);

		void Paste(object instance, object target);

		#endregion
	}
}
