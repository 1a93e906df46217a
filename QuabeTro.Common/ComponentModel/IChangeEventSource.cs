namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// An object that reports changes made to it or, for a root, anywhere below it.
	/// </summary>
	public interface IChangeEventSource
	{
		event ChangeEventHandler InstanceChanging;
		event ChangeEventHandler InstanceChanged;
	}
}
