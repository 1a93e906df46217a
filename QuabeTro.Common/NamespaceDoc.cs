namespace QuabeTro.Common
{
	/// <summary>
	/// <para>Holds the types that the <strong>QuabeTro</strong> run-time assemblies share: change notification,
	/// undo, remoting and data helpers.</para>
	/// </summary>
	internal sealed class NamespaceDoc
	{
		/// <summary>
		/// Documentation holder only; the private constructor keeps it from being instantiated.
		/// </summary>
		private NamespaceDoc() {}
	}
}
