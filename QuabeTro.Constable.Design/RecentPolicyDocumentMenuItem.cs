/*
 * Menu item for a recent policy document entry, captioned with the display name of the entry's
 * moniker; a null entry throws in the base call.
 */
using System.Windows.Forms;
using QuabeTro.Constable.Design.Persistence;

namespace QuabeTro.Constable.Design
{
	internal class RecentPolicyDocumentMenuItem : MenuItem
	{
		RecentPolicyDocumentEntry _entry;
		public RecentPolicyDocumentMenuItem( RecentPolicyDocumentEntry entry ) : base( entry.PersistentMoniker.DisplayName )
		{
			_entry = entry;
		}

		public RecentPolicyDocumentEntry Entry
		{
			get { return _entry; }
		}
	}
}
