namespace QuabeTro.Data
{
	/// <summary>
	/// <para>Helpers for values read from and written to databases.</para>
	/// </summary>
	internal sealed class NamespaceDoc
	{
		/// <summary>
		/// Documentation holder only; the private constructor keeps it from being instantiated.
		/// </summary>
		private NamespaceDoc() {}
	}
}
