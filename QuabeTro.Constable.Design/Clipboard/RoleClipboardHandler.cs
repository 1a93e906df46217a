using System.Collections;

using QuabeTro.Constable.Design;
using QuabeTro.Constable.Design.Clipboard;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Clipboard
{
	/// <summary>
	/// Provides a clipboard handler for the <see cref="Role"/> objects.
	/// Allows roles to be cut, copied and pasted to policies.
	/// </summary>
    public class RoleClipboardHandler : NamedObjectClipboardHandler
    {
        /// <summary>
        /// Roles are pasted into, and cut from, the policy's Roles list.
        /// </summary>
        protected override IList GetOwningList(AuthorizationPolicy policy)
        {
            return policy.Roles;
        }
    }
}
