using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// The propertys of a policy.
	/// </summary>
	[Serializable]
	public class PropertyCollection : NamedObjectCollectionBase
	{
		public PropertyCollection(CollectionUpdaterBase updater) : base(updater)
		{
		}

		public new Property this[int index]
		{
			get { return (Property)base[index]; }
		}

		/// <summary>
		/// The property with the Id; null when there is none.
		/// </summary>
		public Property this[string id]
		{
			get { return (Property)LookupItemById(id, false); }
		}
	}
}
