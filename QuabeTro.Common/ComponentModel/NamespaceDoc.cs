namespace QuabeTro.ComponentModel
{
	/// <summary>
	/// <para>Change notification, undo and designer attributes for <strong>QuabeTro</strong> object models.</para>
	/// </summary>
	internal sealed class NamespaceDoc
	{
		/// <summary>
		/// Documentation holder only; the private constructor keeps it from being instantiated.
		/// </summary>
		private NamespaceDoc() {}
	}
}
