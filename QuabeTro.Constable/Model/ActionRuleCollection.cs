using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// The action rules of a policy, or a standalone selection of them.
	/// </summary>
	[Serializable]
	public class ActionRuleCollection : ObjectCollectionBase
	{
		public ActionRuleCollection(CollectionUpdaterBase updater) : base(updater)
		{
		}

		public new ActionRule this[int index]
		{
			get { return (ActionRule)base[index]; }
		}
	}
}
