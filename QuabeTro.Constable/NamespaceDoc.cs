namespace QuabeTro.Constable
{
	/// <summary>
	/// <para>The <strong>Constable</strong> authorization engine: policies, their evaluation and the policy file loader.</para>
	/// </summary>
	internal sealed class NamespaceDoc
	{
		/// <summary>
		/// Documentation holder only; the private constructor keeps it from being instantiated.
		/// </summary>
		private NamespaceDoc() {}
	}
}
