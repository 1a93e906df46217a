namespace QuabeTro.Design.Persistence
{
	/// <summary>
	/// <para>Provides the file persistence system of the QuabeTro framework.</para>
	/// </summary>
	/// <remarks>
	/// <para>The persistence system provided by this framework is targeted at serializing
	/// managed object or values to and from files on the local file system and remote file
	/// systems using UNC syntax.</para>
	/// </remarks>
	internal sealed class NamespaceDoc
	{
		#region Private ctor

		/// <summary>
		/// Documentation holder only; the private constructor blocks instantiation.
		/// </summary>
		private NamespaceDoc() {}

		#endregion
	}
}
