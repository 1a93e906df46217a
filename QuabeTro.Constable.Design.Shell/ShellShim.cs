using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace QuabeTro.Constable.Design.Shell
{
	/// <summary>Provides methods for handling various Shell functionality.</summary>
	internal sealed class ShellShim
	{
		/// <summary>Policy file extension.</summary>
		internal const string Extension = ".caze";

		/// <summary>Policy file ProgId.</summary>
		internal const string ProgId = "cazefile.2.0";

		[DllImport("shell32.dll")]
		public static extern void SHChangeNotify(int eventId, int flags, IntPtr p1, IntPtr p2);

		private const int SHCNE_ASSOCCHANGED = 0x08000000;
		private const int SHCNF_IDLIST = 0x0;

		ShellShim()
		{
		}

		/// <summary>Registers the file association for the policy file.</summary>
		internal static void RegisterFileAssociation()
		{
			// Writing under ClassesRoot needs write access to the class registration keys,
			// otherwise this throws to the caller.
			using (RegistryKey rkExtension = Registry.ClassesRoot.CreateSubKey(Extension))
			{
				// set the File Type
				rkExtension.SetValue(null, ProgId);
			}
			string location = Application.ExecutablePath;

			// register the open file verb
			string openCommandLocation = ProgId + @"\shell\open\command";
			using (RegistryKey rk = Registry.ClassesRoot.CreateSubKey(openCommandLocation))
			{
				// Both paths are quoted so spaces survive; "%L" passes the long file name as the
				// first argument.
				rk.SetValue(null, "\"" + location + "\" \"%L\"");
			}

			// set the icon
			string iconLocation = ProgId + @"\DefaultIcon";
			using (RegistryKey rk = Registry.ClassesRoot.CreateSubKey(iconLocation))
			{
				// With no icon index the first icon in the executable is used.
				rk.SetValue(null, "\"" + location + "\"");
			}

			// Without this notification Explorer may keep showing the old association until it
			// refreshes.
			ShellNotifyAssociationsChanged();
		}

		private static void ShellNotifyAssociationsChanged()
		{
			try
			{
				// Only the event flag tells the shell to reload associations; both item pointers
				// stay zero.
				SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}
	}
}
