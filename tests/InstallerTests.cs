using System;
using System.Collections;
using System.IO;
using QuabeTro.Constable.Installers;
using QuabeTro.Diagnostics;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The installer that registers the help collection, and the ASP.NET assert listener.
	/// </summary>
	public class InstallerTests : IDisposable
	{
		/// <summary>
		/// Help beside the folder that holds the installer assembly, as in the install layout.
		/// </summary>
		private readonly string _help = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(DefaultInstaller).Assembly.Location)), "Help");

		public void Dispose()
		{
			if (Directory.Exists(_help))
			{
				Directory.Delete(_help, true);
			}
		}

		[Fact]
		public void InstallAndUninstallRunH2RegInTheHelpFolder()
		{
			Directory.CreateDirectory(_help);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "H2Reg.exe"), Path.Combine(_help, "H2Reg.exe"));
			DefaultInstaller installer = new DefaultInstaller();
			installer.Install(new Hashtable());
			installer.Uninstall(new Hashtable());
			string[] calls = File.ReadAllLines(Path.Combine(_help, "H2Reg.log"));
			Assert.Equal(new[] {
				_help + "|-Q -R cmdfile=QuabeTro.ConstableCollection.h2reg.ini",
				_help + "|-Q -U cmdfile=QuabeTro.ConstableCollection.h2reg.ini" }, calls);
		}

		[Fact]
		public void MissingHelpFolderAndFailedAssertionsOutsideARequestAreIgnored()
		{
			Dispose();
			new DefaultInstaller().Install(new Hashtable());
			Assert.False(Directory.Exists(_help));
			new AspNetAssertListener().Fail("failed", "detail");
		}
	}
}
