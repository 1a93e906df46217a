using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// The roles of a policy.
	/// </summary>
	[Serializable]
	public class RoleCollection : NamedObjectCollectionBase
	{
		public RoleCollection(CollectionUpdaterBase updater) : base(updater)
		{
		}

		public new Role this[int index]
		{
			get { return (Role)base[index]; }
		}

		/// <summary>
		/// The role with the Id; null when there is none.
		/// </summary>
		public Role this[string id]
		{
			get { return (Role)LookupItemById(id, false); }
		}
	}
}
