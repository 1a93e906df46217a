using System;
using System.ComponentModel;
using QuabeTro.ComponentModel;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// Base of every policy object: it knows the collection that owns it and raises
	/// InstanceChanging and InstanceChanged around each change of its properties.
	/// </summary>
	[Serializable]
	public abstract class ObjectBase : IChangeEventSource
	{
		private ObjectCollectionBase _ownerInternal;

		[field: NonSerialized]
		public event ChangeEventHandler InstanceChanging;
		[field: NonSerialized]
		public event ChangeEventHandler InstanceChanged;

		/// <summary>
		/// The collection that holds this object; null when it is in none.
		/// </summary>
		[Browsable(false)]
		public ObjectCollectionBase Owner
		{
			get { return _ownerInternal; }
		}

		/// <summary>
		/// Set by the owning collection; the designer reads it by reflection under this name.
		/// </summary>
		internal ObjectCollectionBase OwnerInternal
		{
			get { return _ownerInternal; }
			set { _ownerInternal = value; }
		}

		/// <summary>
		/// Assigns the field and raises the change events around it, unless the value is the same.
		/// </summary>
		protected void SetProperty<T>(ref T field, T value, string propertyName)
		{
			if (object.Equals(field, value))
			{
				return;
			}
			PropertyChangeEventArgs e = new PropertyChangeEventArgs(propertyName, field, value);
			RaiseChangingEvent(this, e);
			field = value;
			PropagateChangedEvent(this, e);
		}

		/// <summary>
		/// Raises InstanceChanging for a change of this object or, relayed, of one below it.
		/// </summary>
		protected void RaiseChangingEvent(object sender, ChangeEventArgs e)
		{
			if (InstanceChanging != null)
			{
				InstanceChanging(sender, e);
			}
		}

		/// <summary>
		/// Raises InstanceChanged with the sender that actually changed.
		/// </summary>
		protected virtual void PropagateChangedEvent(object sender, ChangeEventArgs e)
		{
			if (InstanceChanged != null)
			{
				InstanceChanged(sender, e);
			}
		}
	}
}
