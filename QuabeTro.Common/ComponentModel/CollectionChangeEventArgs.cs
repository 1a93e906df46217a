using System;

namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// An item of the sending collection was added or removed at Index, or the collection was cleared.
	/// </summary>
	[Serializable]
	public class CollectionChangeEventArgs : ChangeEventArgs
	{
		private CollectionChangeType _changeType;
		private object _item;
		private int _index;

		public CollectionChangeEventArgs(CollectionChangeType changeType, object item, int index)
		{
			_changeType = changeType;
			_item = item;
			_index = index;
		}

		public CollectionChangeType ChangeType
		{
			get { return _changeType; }
		}

		public object Item
		{
			get { return _item; }
		}

		public int Index
		{
			get { return _index; }
		}
	}
}
