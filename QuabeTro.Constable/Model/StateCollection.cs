using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// The states of a policy.
	/// </summary>
	[Serializable]
	public class StateCollection : NamedObjectCollectionBase
	{
		public StateCollection(CollectionUpdaterBase updater) : base(updater)
		{
		}

		public new State this[int index]
		{
			get { return (State)base[index]; }
		}

		/// <summary>
		/// The state with the Id; null when there is none.
		/// </summary>
		public State this[string id]
		{
			get { return (State)LookupItemById(id, false); }
		}
	}
}
