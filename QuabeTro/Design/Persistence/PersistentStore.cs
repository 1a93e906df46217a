using System;
using System.Windows.Forms;

namespace QuabeTro.Design.Persistence
{
	/// <summary>
	/// Loads and saves documents at the locations its monikers name, and asks the user for them.
	/// Stores of the same type are equal.
	/// </summary>
	[Serializable]
	public abstract class PersistentStore
	{
		/// <summary>
		/// Returns the document, or null to keep the current one; loadedCleanly is set false when
		/// parts of it could only be loaded as placeholders. Throws on failure.
		/// </summary>
		public abstract object Load(PersistentMoniker moniker, ref bool loadedCleanly);

		public abstract void Save(object instance, PersistentMoniker moniker);

		/// <summary>
		/// Asks the user for a document to open; null when cancelled.
		/// </summary>
		public abstract PersistentMoniker Open(IWin32Window dialogOwner);

		/// <summary>
		/// Asks the user where to save the document; null when cancelled.
		/// </summary>
		public abstract PersistentMoniker PromptForMoniker(IWin32Window dialogOwner, object instance);

		public abstract PersistentMoniker CreateMoniker(string name);

		public abstract PersistentMoniker CreateEmptyMoniker();

		public override bool Equals(object obj)
		{
			return obj != null && obj.GetType() == GetType();
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode();
		}
	}
}
