/*
 * Registers help with H2Reg.exe during install and unregisters it during uninstall, running the
 * tool hidden from a Help folder next to the assembly's folder and waiting briefly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Configuration.Install;
using System.Reflection;

namespace QuabeTro.Constable.Installers
{
	public partial class DefaultInstaller : Installer
	{
		private const string RegisterCmdLine = "-Q -R \"cmdfile=QuabeTro.ConstableCollection.h2reg.ini\"";
		private const string UnregisterCmdLine = "-Q -U \"cmdfile=QuabeTro.ConstableCollection.h2reg.ini\"";

		public DefaultInstaller()
		{
			InitializeComponent();
		}

		public override void Install(System.Collections.IDictionary stateSaver)
		{
			base.Install(stateSaver);
			this.ExecHelpReg(RegisterCmdLine);
		}

		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			this.ExecHelpReg(UnregisterCmdLine);
		}

		private bool ExecHelpReg(string cmdLine)
		{
			try
			{
				DirectoryInfo assemblyDir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
				// Help is a sibling of the assembly's folder, so an assembly in App\bin gives
				// App\Help.
				DirectoryInfo helpDir = new DirectoryInfo(Path.Combine(assemblyDir.Parent.FullName, "Help"));
				ProcessStartInfo startInfo = new ProcessStartInfo
				{
					FileName = Path.Combine(helpDir.FullName, "H2Reg.exe"),
					Arguments = cmdLine,
					WindowStyle = ProcessWindowStyle.Hidden,
					WorkingDirectory = helpDir.FullName
				};
				using (Process process = Process.Start(startInfo))
				{
					// True only if H2Reg exits within 4000 ms; both callers ignore the result.
					return process.WaitForExit(4000);
				}
			}
			catch (Exception)
			{
				// Any failure, such as a missing H2Reg.exe, yields false rather than failing the
				// install.
				return false;
			}
		}
	}
}
