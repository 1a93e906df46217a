/*
 * Keeps a per-user most-recently-used list of policy documents in one shared, lazily created
 * instance, backed by a binary file in the application data folder. RegisterUsage, UnregisterEntry
 * and GetSortedList first call EnsureEntriesLoaded, which reads the file once and falls back to an
 * empty list if it is absent or unreadable. Registering either refreshes a matching entry's
 * timestamp or appends a new entry, tells the Windows shell, and trims the list to ten. Changes
 * stay in memory until Save writes the whole list; Clear drops both the memory copy and the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using QuabeTro.Common;
using QuabeTro.Constable.Design.Workflow;

namespace QuabeTro.Constable.Design.Persistence
{
	public sealed class RecentPolicyDocumentList 
	{
		enum ShellAddToRecentDocsFlags
		{
			Pidl = 0x001,   
			Path = 0x002    
		}

		/// <summary>
		/// Upper bound kept by RegisterUsage; since each call adds at most one entry, removing a
		/// single element is enough.
		/// </summary>
		private const int MaxEntries = 10;
		/// <summary>
		/// Null until first loaded and again after Clear; holds RecentPolicyDocumentEntry objects.
		/// </summary>
		private ArrayList _entries;
		private static RecentPolicyDocumentList _instance;

		private RecentPolicyDocumentList()
		{
		}

		public static RecentPolicyDocumentList Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new RecentPolicyDocumentList();
				}
				return _instance;
			}
		}

		public void RegisterUsage(PolicyDocument document)
		{
			ValidationHelper.ValidateNotNullArgument(document, "document");
            // Documents with an empty moniker are never tracked or sent to the shell.
            if (document.PersistentMoniker.IsEmpty)
            {
                return;
            }

			EnsureEntriesLoaded();

			RecentPolicyDocumentEntry entry = new RecentPolicyDocumentEntry(document.PersistentStore, document.PersistentMoniker);
			// Matching uses RecentPolicyDocumentEntry.Equals, so a document already listed is
			// refreshed in place rather than duplicated, and the shell is not notified again.
			int index = FindEntryIndex(entry);
			if (index >= 0)
			{
				((RecentPolicyDocumentEntry)_entries[index]).Timestamp = DateTime.Now;
				return;
			}

			_entries.Add(entry);
            ShellAddToRecentDocs(entry.PersistentMoniker.Name);

            // With ten entries, adding one gives 11; sorting newest first moves the oldest to
            // index 10, which is then removed.
            if (_entries.Count > MaxEntries)
			{
				SortEntries();
				_entries.RemoveAt(_entries.Count - 1);
			}
		}

        [DllImport("shell32.dll", EntryPoint = "SHAddToRecentDocs")]
        static extern void SHAddToRecentDocs(ShellAddToRecentDocsFlags flag, string path);

        [EditorBrowsable(EditorBrowsableState.Never)]
        private static void ShellAddToRecentDocs(string path)
        {
            // Failures of the native call are only traced, so registration still completes.
            try
            {
                SHAddToRecentDocs(ShellAddToRecentDocsFlags.Path, path);
            }
            catch (Exception e)
            {
                TraceHelper.TraceError(e.ToString());
            }
        }

        public void UnregisterEntry(RecentPolicyDocumentEntry entry)
        {
	        EnsureEntriesLoaded();

			int index = FindEntryIndex(entry);
			if (index >= 0)
			{
				_entries.RemoveAt(index);
			}
		}

		public RecentPolicyDocumentEntry[] GetSortedList()
		{
			EnsureEntriesLoaded();

			SortEntries();

			// The returned array is separate from the internal list, so callers cannot reorder or
			// shrink it.
			RecentPolicyDocumentEntry[] entries = (RecentPolicyDocumentEntry[])Array.CreateInstance(typeof(RecentPolicyDocumentEntry), _entries.Count);
			_entries.CopyTo(entries);

			return entries;
		}

		public void Save()
		{
			// The field is only non-null after a load, so with nothing loaded the file is left
			// untouched.
			if (_entries == null)
			{
				return;
			}

			// FileMode.Create truncates any existing file, so the saved list fully replaces it.
			using (FileStream listStream = new FileStream(this.GetStoragePath(), FileMode.Create, FileAccess.Write))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(listStream, _entries);
			}
		}

		public void Clear()
		{
			// The next access reloads; with the file deleted below, that yields an empty list.
			_entries = null;
			string path = GetStoragePath();
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		#region Sorting
		private class RecentPolicyDocumentEntryComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				RecentPolicyDocumentEntry a = x as RecentPolicyDocumentEntry;
				RecentPolicyDocumentEntry b = y as RecentPolicyDocumentEntry;
				if (a == null || b == null)
				{
					return -1;
				}
				// Negating the comparison sorts by timestamp descending, newest first; arguments
				// that are not entries compare as -1.
				return -1 * a.Timestamp.CompareTo(b.Timestamp);
			}
		}

		private int FindEntryIndex(RecentPolicyDocumentEntry entry)
		{
			for (int index = 0; index < _entries.Count; index++)
			{
				if (_entries[index].Equals(entry))
				{
					return index;
				}
			}
			return -1;
		}

		private void SortEntries()
		{
			EnsureEntriesLoaded();
			_entries.Sort(new RecentPolicyDocumentEntryComparer());
		}
		#endregion

		#region IO
        private void EnsureEntriesLoaded()
        {
            if (_entries == null)
            {
                try
                {
                    _entries = LoadEntries();
                }
                catch (Exception e)
                {
                    TraceHelper.TraceError(e.ToString());
                }
            }
            // Covers a failed load, where the caught exception left the field null.
            if (_entries == null)
            {
                _entries = new ArrayList();
            }
        }

		private ArrayList LoadEntries()
		{
            ArrayList entries = new ArrayList();
			string storagePath = GetStoragePath();
			if (!File.Exists(storagePath))
			{
				return entries;
			}

			using (FileStream listStream = new FileStream(storagePath, FileMode.Open, FileAccess.Read))
            {
				BinaryFormatter formatter = new BinaryFormatter();
				entries = (ArrayList)formatter.Deserialize(listStream);
			}

			return entries;
		}

		private string GetStoragePath()
		{
			// The folder is created if absent, so Save can open the file without a
			// missing-directory error.
			string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"QuabeTro\Constable\Design");
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			return Path.Combine(directory, "mru.list");
		}
		#endregion
	}
}
