namespace QuabeTro.Remoting
{
	/// <summary>
	/// <para>Calls a server object by method name, in process or over .NET Remoting.</para>
	/// </summary>
	internal sealed class NamespaceDoc
	{
		/// <summary>
		/// Documentation holder only; the private constructor keeps it from being instantiated.
		/// </summary>
		private NamespaceDoc() {}
	}
}
