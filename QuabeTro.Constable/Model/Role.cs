using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// A group of users that rules grant actions and properties to.
	/// </summary>
	[Serializable]
	public class Role : NamedObjectBase
	{
		public Role(string id) : base(id)
		{
		}
	}
}
