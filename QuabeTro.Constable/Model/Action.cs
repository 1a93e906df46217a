using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// Something a user may do to the protected object, such as approve it.
	/// </summary>
	[Serializable]
	public class Action : NamedObjectBase
	{
		public Action(string id) : base(id)
		{
		}
	}
}
