using System;
using System.ComponentModel;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// A policy object that rules refer to by Id: a role, state, action, property or the policy.
	/// </summary>
	[Serializable]
	public abstract class NamedObjectBase : ObjectBase, IComparable
	{
		private string _id;
		private string _name;
		private string _description;

		protected NamedObjectBase(string id)
		{
			_id = id;
		}

		/// <summary>
		/// Identifies the object within its collection; compared case-sensitively. It is a
		/// constructor argument, so it is not saved as a property.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Id
		{
			get { return _id; }
			set { SetProperty(ref _id, value, "Id"); }
		}

		/// <summary>
		/// The label shown to people; the Id when no name is set. A name equal to the Id, as a
		/// saved file holds for an unnamed object, is kept as no name, so it follows the Id.
		/// </summary>
		public string Name
		{
			get { return string.IsNullOrEmpty(_name) ? _id : _name; }
			set { SetProperty(ref _name, (value == _id) ? null : value, "Name"); }
		}

		public string Description
		{
			get { return _description; }
			set { SetProperty(ref _description, value, "Description"); }
		}

		public int CompareTo(object obj)
		{
			return string.Compare(ToString(), (obj == null) ? null : obj.ToString(), StringComparison.CurrentCulture);
		}

		public override string ToString()
		{
			return this.Name;
		}
	}
}
