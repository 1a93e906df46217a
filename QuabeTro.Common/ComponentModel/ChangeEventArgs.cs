using System;

namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// Base of the change payloads; a property change or a collection change derives from it.
	/// </summary>
	[Serializable]
	public class ChangeEventArgs : EventArgs
	{
	}
}
