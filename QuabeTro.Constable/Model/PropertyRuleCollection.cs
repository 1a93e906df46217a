using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// The property rules of a policy, or a standalone selection of them.
	/// </summary>
	[Serializable]
	public class PropertyRuleCollection : ObjectCollectionBase
	{
		public PropertyRuleCollection(CollectionUpdaterBase updater) : base(updater)
		{
		}

		public new PropertyRule this[int index]
		{
			get { return (PropertyRule)base[index]; }
		}
	}
}
