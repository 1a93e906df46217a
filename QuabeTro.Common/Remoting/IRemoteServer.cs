namespace QuabeTro.Remoting
{
	/// <summary>
	/// A server object published over .NET Remoting that runs its own methods by name.
	/// </summary>
	public interface IRemoteServer
	{
		object Invoke(string method, object[] args);
	}
}
