/*
 * Keeps an ordered list of policy objects and raises InstanceChanging before and InstanceChanged
 * after each insert, removal or clear. Its updater decides which changes the public methods allow
 * and whether the collection owns its items. An owning collection sets each item's OwnerInternal
 * and subscribes to the item's events, relaying them with the item as sender. A standalone one
 * only holds references and neither takes ownership nor relays events. Because event subscriptions
 * are not serialized, they are restored after deserialization.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using QuabeTro.ComponentModel;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// An ordered list of policy objects. It raises a change event for every change of its own
	/// and, when a policy owns it, relays the events of its items with their original sender.
	/// </summary>
	[Serializable]
	public abstract class ObjectCollectionBase : IList, IChangeEventSource
	{
		private ArrayList _items = new ArrayList();
		private CollectionUpdaterBase _updater;

		[field: NonSerialized]
		public event ChangeEventHandler InstanceChanging;
		[field: NonSerialized]
		public event ChangeEventHandler InstanceChanged;

		protected ObjectCollectionBase(CollectionUpdaterBase updater)
		{
			if (updater == null)
			{
				throw new ArgumentNullException("updater");
			}
			_updater = updater;
		}

		/// <summary>
		/// The policy that owns this collection; null when it is standalone.
		/// </summary>
		public AuthorizationPolicy Policy
		{
			get { return _updater.Policy; }
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public object this[int index]
		{
			get { return _items[index]; }
			set
			{
				// Replacing an item needs both CanRemove and CanAdd, and raises the removal events
				// and then the insertion events.
				RemoveAt(index);
				Insert(index, value);
			}
		}

		public int Add(object value)
		{
			Insert(_items.Count, value);
			// Insert appended at the old Count, so Count - 1 is the new item's index.
			return _items.Count - 1;
		}

		public void Insert(int index, object value)
		{
			Check(_updater.CanAdd);
			InsertCore(index, value);
		}

		public void Remove(object value)
		{
			// An item that is not in the list is ignored, and then no permission check or event
			// happens.
			int index = _items.IndexOf(value);
			if (index >= 0)
			{
				RemoveAt(index);
			}
		}

		public void RemoveAt(int index)
		{
			Check(_updater.CanRemove);
			object item = _items[index];
			ChangeEventArgs e = new CollectionChangeEventArgs(CollectionChangeType.ItemRemoved, item, index);
			RaiseChangingEvent(this, e);
			_items.RemoveAt(index);
			// The item is released between the two events, so InstanceChanged handlers already see
			// it with no owner.
			Release(item);
			PropagateChangedEvent(this, e);
		}

		public void Clear()
		{
			Check(_updater.CanClear);
			// The items are copied before clearing so the event arguments and the release loop
			// still have them.
			object[] items = _items.ToArray();
			ChangeEventArgs e = new CollectionChangeEventArgs(CollectionChangeType.Cleared, items, 0);
			RaiseChangingEvent(this, e);
			_items.Clear();
			foreach (object item in items)
			{
				Release(item);
			}
			PropagateChangedEvent(this, e);
		}

		public bool Contains(object value)
		{
			return _items.Contains(value);
		}

		public int IndexOf(object value)
		{
			return _items.IndexOf(value);
		}

		public bool IsReadOnly
		{
			// The collection counts as read-only only when no change at all is allowed; one
			// allowed operation makes it writable.
			get { return !(_updater.CanAdd || _updater.CanRemove || _updater.CanClear); }
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public void CopyTo(Array array, int index)
		{
			_items.CopyTo(array, index);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return _items.SyncRoot; }
		}

		public IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		/// <summary>
		/// Adds without the updater's permission check; the engine fills result collections so.
		/// </summary>
		internal void InsertCore(int index, object value)
		{
			ChangeEventArgs e = new CollectionChangeEventArgs(CollectionChangeType.CollectionChanged, value, index);
			RaiseChangingEvent(this, e);
			_items.Insert(index, value);
			ObjectBase item = value as ObjectBase;
			// A standalone result collection leaves the item's Owner pointing at its policy
			// collection and does not relay its events.
			if (item != null && !_updater.IsStandalone)
			{
				item.OwnerInternal = this;
				Hook(item);
			}
			PropagateChangedEvent(this, e);
		}

		/// <summary>
		/// Raises InstanceChanged for a change of this collection or, relayed, of one of its items.
		/// </summary>
		protected virtual void PropagateChangedEvent(object sender, ChangeEventArgs e)
		{
			if (InstanceChanged != null)
			{
				InstanceChanged(sender, e);
			}
		}

		private void RaiseChangingEvent(object sender, ChangeEventArgs e)
		{
			if (InstanceChanging != null)
			{
				InstanceChanging(sender, e);
			}
		}

		private void Check(bool allowed)
		{
			if (!allowed)
			{
				throw new NotSupportedException("The collection does not allow this change.");
			}
		}

		private void Hook(ObjectBase item)
		{
			// Subscribing the collection's own raisers makes an item's change come out of this
			// collection, and then the policy, with the item as sender.
			item.InstanceChanging += new ChangeEventHandler(this.RaiseChangingEvent);
			item.InstanceChanged += new ChangeEventHandler(this.PropagateChangedEvent);
		}

		private void Release(object value)
		{
			ObjectBase item = value as ObjectBase;
			if (item == null || _updater.IsStandalone)
			{
				return;
			}
			item.InstanceChanging -= new ChangeEventHandler(this.RaiseChangingEvent);
			item.InstanceChanged -= new ChangeEventHandler(this.PropagateChangedEvent);
			// The owner is cleared only if it is still this collection, so an item already added
			// to another owning collection keeps that owner.
			if (item.OwnerInternal == this)
			{
				item.OwnerInternal = null;
			}
		}

		[OnDeserialized]
		private void RehookItems(StreamingContext context)
		{
			// Events are not serialized, so an owning collection resubscribes to each item; the
			// owner field itself is restored by serialization.
			if (_updater.IsStandalone)
			{
				return;
			}
			foreach (object value in _items)
			{
				if (value is ObjectBase)
				{
					Hook((ObjectBase)value);
				}
			}
		}
	}
}
