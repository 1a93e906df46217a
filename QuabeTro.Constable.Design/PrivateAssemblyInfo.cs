using System;

// Private Type

/// <summary>
/// This class contains commonly used information about private assembly.
/// </summary>
internal sealed class PrivateAssemblyInfo
{
	//------------------------------------------------------------------------
	// BEGIN: QuabeTro Reflection Handler Data
	//------------------------------------------------------------------------

	#region Reflection Handler Data

	// build configuration
	internal const string Configuration = "RETAIL";

	// assembly component "product title"
	internal const string Product = "QuabeTro Constable Authorization Engine™ Design Environment";
	
	// assembly component "product title" without company part
	internal const string ProductWithoutCompany = "Constable Authorization Engine™ Design Environment";
		
	// assembly component "description"
	internal const string Description = "Constable Authorization Engine™ (CAZE) Authorization Policy Design Framework. [RETAIL] build.";
		
	// assembly component "version"
	internal const string Version = "2.0.198.0";
			  
	// used by Strings
	internal const string StringResourcesBaseName = "Strings";

	// used by Images
	internal const string ImageResourcesBaseName = "Images";
	
	// Trace Category
	internal const string TraceCategory = "QuabeTro.Constable.Design";

	// Trace Switch Name
	internal const string TraceSwitchName = "QuabeTro.Constable.Design";

	#endregion

	//------------------------------------------------------------------------
	// END: QuabeTro Reflection Handler Data
	//------------------------------------------------------------------------
	
	//------------------------------------------------------------------------
	// BEGIN: QuabeTro Designer Helper Data
	//------------------------------------------------------------------------

	#region Designer Helper Data

	// assembly component "credits"
	internal const string Credits = "Images used by this software courtesy of <a href=\"http://www.famfamfam.com/lab/icons/silk/\">Mark James</a>.\\n" +
									"\\nSpecial thanks to <a href=\"mailto:alan.reed@mail.example\">Alan Reed</a>, <a href=\"mailto:brian.cole@mail.example\">Brian Cole</a>, <a href=\"http://www.site.example\">Carl Hunt</a> and <a href=\"mailto:info@company.example\">Dave Cole</a>.\\n" +
									"\\nEven more special thanks to my wife <a href=\"mailto:beth.grey@mail.example\">Beth Grey</a> and my children Alan, Tina and Jake 'Jay'.";

	// assembly component "copyright"
	internal const string Copyright = "©2003-2006 QuabeTro, s.r.o. All Rights Reserved.";
		
	#endregion

	//------------------------------------------------------------------------
	// END: QuabeTro Designer Helper Data
	//------------------------------------------------------------------------
			
	private PrivateAssemblyInfo()
	{}
}
