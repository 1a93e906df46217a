namespace QuabeTro.DocumentApproval.Server
{
	/// <summary>
	/// <para>The server of the Document Approval sample, which keeps the documents and decides what each user may do with them.</para>
	/// </summary>
	internal sealed class NamespaceDoc
	{
		/// <summary>
		/// Documentation holder only; the private constructor keeps it from being instantiated.
		/// </summary>
		private NamespaceDoc() {}
	}
}
