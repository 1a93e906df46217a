/*
 * A moniker for a document file. The constructor turns any name that is not blank into a full
 * path, and turns null or blank into an empty string, which IsEmpty reports. Equals and
 * GetHashCode both ignore case.
 */
using System;
using System.IO;

namespace QuabeTro.Design.Persistence
{
	/// <summary>
	/// The full path of a document file; paths compare case-insensitively.
	/// </summary>
	[Serializable]
	public class FileMoniker : PersistentMoniker
	{
		private string _fileName;

		public FileMoniker() : this(null)
		{
		}

		public FileMoniker(string fileName)
		{
			// "  " becomes empty, and a relative "doc.caze" resolves against the current
			// directory.
			_fileName = (fileName == null || fileName.Trim().Length == 0) ? string.Empty : Path.GetFullPath(fileName);
		}

		public override string Name
		{
			get { return _fileName; }
		}

		public override string DisplayName
		{
			get { return PathHelper.GetShortPath(_fileName); }
		}

		public override bool IsEmpty
		{
			get { return _fileName.Length == 0; }
		}

		public override bool Equals(object obj)
		{
			FileMoniker other = obj as FileMoniker;
			return other != null && string.Equals(_fileName, other._fileName, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			// Uses the same comparer as Equals, so names that differ only in case hash alike.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(_fileName);
		}

		public override string ToString()
		{
			return _fileName;
		}
	}
}
