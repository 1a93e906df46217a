using System;

namespace QuabeTro.Design.Persistence
{
	/// <summary>
	/// Names the location of a document in a persistent store. Monikers of the same location are equal.
	/// </summary>
	[Serializable]
	public abstract class PersistentMoniker
	{
		/// <summary>
		/// The full name of the location; empty when the document has none yet.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// A short label for people.
		/// </summary>
		public abstract string DisplayName { get; }

		/// <summary>
		/// The document has no location yet, so saving it asks for one.
		/// </summary>
		public abstract bool IsEmpty { get; }
	}
}
