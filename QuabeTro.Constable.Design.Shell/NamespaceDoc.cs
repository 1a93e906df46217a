using System.Runtime.CompilerServices;

namespace QuabeTro.Constable.Design.Shell
{
	/// <summary>Provides access to general documentation topics for this namespace.</summary>
	/// <remarks>Applications that provide a global help mechanism should add references to the
	/// namespace documentation topics to the help contents.</remarks>
	internal sealed class NamespaceDoc
	{
		/// <summary>
		/// Private so the type is never instantiated; it only carries documentation.
		/// </summary>
		NamespaceDoc()
		{
		}
	}
}
