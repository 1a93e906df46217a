using System.Collections;

using QuabeTro.Constable.Design;
using QuabeTro.Constable.Design.Clipboard;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Clipboard
{
	/// <summary>
	/// Provides a clipboard handler for the <see cref="Property"/> objects.
	/// Allows properties to be cut, copied and pasted to policies.
	/// </summary>
    public class PropertyClipboardHandler : NamedObjectClipboardHandler
    {
        /// <summary>
        /// Properties are pasted into, and cut from, the policy's Properties list.
        /// </summary>
        protected override IList GetOwningList(AuthorizationPolicy policy)
        {
            return policy.Properties;
        }
    }
}
