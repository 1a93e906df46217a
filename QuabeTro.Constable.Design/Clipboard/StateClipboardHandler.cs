using System.Collections;

using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Clipboard
{
	/// <summary>
	/// Provides a clipboard handler for the <see cref="State"/> objects.
	/// Allows for states to be cut, copied and pasted onto policies.
	/// </summary>
    public class StateClipboardHandler : NamedObjectClipboardHandler
    {
        /// <summary>
        /// States are pasted into, and cut from, the policy's States list.
        /// </summary>
        protected override IList GetOwningList(AuthorizationPolicy policy)
        {
            return policy.States;
        }
    }
}
