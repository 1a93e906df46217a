namespace QuabeTro.Design.Clipboard
{
	/// <summary>
	/// <para>Provides the basic infrastructure for cut, copy and paste operations
	/// on managed instances using a QuabeTro framework serialization compatible format.</para>
	/// </summary>
	/// <remarks>
	/// <para>The basic infrastructure provided by this framework is not clipboard specific, but makes
	/// the development of clipboard enable objects easier by letting the user manage in-memory
	/// clipboard data.</para>
	/// </remarks>
	internal sealed class NamespaceDoc
	{
		#region Private ctor

		/// <summary>
		/// Documentation holder only; the private constructor prevents any instance from being
		/// created.
		/// </summary>
		private NamespaceDoc() {}

		#endregion
	}
}
