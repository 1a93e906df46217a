using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuabeTro.Windows.Forms.CommandManagement
{
	internal class PrivateAssemblyInfo
	{
		public const string Version = "2.0.154.0";
		public const string InfoVersion = "2.0.154.0";
		public const string Title = "QuabeTro.Windows.Forms.CommandManagement Library";
		public const string Company = "QuabeTro";
		public const string Product = "QuabeTro.Windows.Forms.CommandManagement";
		public const string Copyright = "©2003-2006 QuabeTro. All Rights Reserved.";
		public const string Trademark = "Constable Authorization Engine™ is a trademark of QuabeTro.";

		private const string DescriptionBase = "Command management infrastructure for Windows Forms applications.";
		public const string Description = DescriptionBase + " [RETAIL]";
	}
}
