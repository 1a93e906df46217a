/*
 * Records a recently opened policy document as the store that reads it plus the moniker locating
 * it, with a timestamp that can be changed later. Two entries are equal when both their stores and
 * their monikers are equal. The timestamp is ignored, so reopening the same document yields an
 * entry equal to the earlier one.
 */
using System;
using QuabeTro.Design;
using QuabeTro.Design.Persistence;

namespace QuabeTro.Constable.Design.Persistence
{
	[Serializable]
	public sealed class RecentPolicyDocumentEntry
	{
		private DateTime _timestamp;
		private PersistentStore _store;
		private PersistentMoniker _moniker;
		
		/// <summary>
		/// Stamps the entry with the current local time.
		/// </summary>
		public RecentPolicyDocumentEntry(PersistentStore store, PersistentMoniker moniker)
			: this(store, moniker, DateTime.Now)
		{}

		public RecentPolicyDocumentEntry(PersistentStore store, PersistentMoniker moniker, DateTime timestamp)
		{
			ValidationHelper.ValidateNotNullArgument(store, "store");
			ValidationHelper.ValidateNotNullArgument(moniker, "moniker");

			_store = store;
			_moniker = moniker;
			_timestamp = timestamp;
		}

		public override bool Equals(object obj)
		{
			RecentPolicyDocumentEntry entry = obj as RecentPolicyDocumentEntry;
			if (entry == null)
			{
				return false;
			}
			
			return PersistentStore.Equals(entry.PersistentStore) && PersistentMoniker.Equals(entry.PersistentMoniker);
		}

		public override int GetHashCode()
		{
			// Hashing only the moniker stays consistent with Equals, because equal entries always
			// have equal monikers. Entries for one moniker in different stores simply share a
			// hash.
			return PersistentMoniker.GetHashCode();
		}

		public PersistentStore PersistentStore
		{
			get { return _store; }
		}

		public PersistentMoniker PersistentMoniker
		{
			get { return _moniker; }
		}

		public DateTime Timestamp
		{
			get { return _timestamp; }
			set { _timestamp = value; }
		}
	}
}
