using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// The actions of a policy.
	/// </summary>
	[Serializable]
	public class ActionCollection : NamedObjectCollectionBase
	{
		public ActionCollection(CollectionUpdaterBase updater) : base(updater)
		{
		}

		public new Action this[int index]
		{
			get { return (Action)base[index]; }
		}

		/// <summary>
		/// The action with the Id; null when there is none.
		/// </summary>
		public Action this[string id]
		{
			get { return (Action)LookupItemById(id, false); }
		}
	}
}
