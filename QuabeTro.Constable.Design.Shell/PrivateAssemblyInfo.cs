using System;
using System.Runtime.CompilerServices;
using System.Resources;

/// <summary>
/// Provides assembly information specific to this assembly.
/// </summary>
/// <remarks>
/// Provides assembly information specific to this assembly that should not be shared with
/// other assemblies.
/// </remarks>
sealed class PrivateAssemblyInfo
{
	internal const string Configuration = "RETAIL";
	internal const string Product = "Constable Authorization Engine\u2122 Design Environment Shell";

	internal const string Description = "Constable Authorization Engine\u2122 (CAZE) Authorization Policy Design Framework. [RETAIL] build.\r\n\r\n" +
		"Images used by this software courtesy of Alex Morgan, http://www.famfamfam.com/lab/icons/silk/.";

	internal const string Copyright = "\u00a92003-2006 QuabeTro. All Rights Reserved.";

	internal const string Version = "2.0.27.0";

	// Resource base names used to initialize the ResourceManagers.
	internal const string StringResourcesBaseName = "Strings";
	internal const string ImageResourcesBaseName = "Images";

	// Tracing constants.
	internal const string TraceCategory = "QuabeTro.Constable.Design";
	internal const string TraceSwitchName = "QuabeTro.Constable.Design";

	// Prevent instances of this class from being created.
	PrivateAssemblyInfo()
	{
	}
}
