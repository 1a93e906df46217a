namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// The kind of a collection change.
	/// </summary>
	public enum CollectionChangeType
	{
		/// <summary>Item was added at Index.</summary>
		CollectionChanged,
		/// <summary>Item was removed from Index.</summary>
		ItemRemoved,
		/// <summary>The collection was emptied; Item holds the removed items in their order.</summary>
		Cleared
	}
}
