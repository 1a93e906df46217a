using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// A collection of named objects that can be searched by Id. It does not enforce unique Ids.
	/// </summary>
	[Serializable]
	public abstract class NamedObjectCollectionBase : ObjectCollectionBase
	{
		protected NamedObjectCollectionBase(CollectionUpdaterBase updater) : base(updater)
		{
		}

		public bool ContainsId(string id)
		{
			return LookupItemById(id, false) != null;
		}

		/// <summary>
		/// The first item with the Id, compared case-sensitively; null or an exception when none has it.
		/// </summary>
		public NamedObjectBase LookupItemById(string id, bool throwIfNotFound)
		{
			foreach (NamedObjectBase item in this)
			{
				if (string.Equals(item.Id, id, StringComparison.Ordinal))
				{
					return item;
				}
			}
			if (throwIfNotFound)
			{
				throw new ArgumentException("No object has the id '" + id + "'.", "id");
			}
			return null;
		}
	}
}
