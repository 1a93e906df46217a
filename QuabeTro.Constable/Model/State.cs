using System;

namespace QuabeTro.Constable.Model
{
	/// <summary>
	/// A state the protected object is in; action rules move it between states.
	/// </summary>
	[Serializable]
	public class State : NamedObjectBase
	{
		public State(string id) : base(id)
		{
		}
	}
}
