using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// A value of the protected object that a user may see and change.
	/// </summary>
	[Serializable]
	public class Property : NamedObjectBase
	{
		public Property(string id) : base(id)
		{
		}
	}
}
