using System;
using System.Collections;

using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Clipboard
{
	/// <summary>
	/// Provides a clipboard handler for the <see cref="Action"/> objects. Allows for actions to be cut, copied and
	/// pasted to a policies.
	/// </summary>
	public class ActionClipboardHandler : NamedObjectClipboardHandler
	{
		/// <summary>
		/// Actions are global to a policy, so a pasted action goes straight into the policy's
		/// Actions list.
		/// </summary>
		protected override IList GetOwningList(AuthorizationPolicy policy)
		{
			// Cut and paste both use this list: cut removes from the owner policy's list and paste
			// adds to the target's list.
			return policy.Actions;
		}
	}
}
