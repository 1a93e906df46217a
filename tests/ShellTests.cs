/*
 * Tests the designer shell by calling its internal static methods through reflection. One test
 * registers the running designer as the first instance, then connects and passes it a file as a
 * later process would, and expects one more design window. Another puts the stubs folder first on
 * PATH, so the Help commands' browser launches are logged to a file. The last writes the .caze
 * file association to the registry. The "Designer" collection keeps these tests from running
 * alongside other tests that drive designer windows.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using QuabeTro.Constable;
using QuabeTro.Constable.Design.Forms;
using QuabeTro.Constable.Design.Shell;
using QuabeTro.Windows.Forms.CommandManagement;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The designer shell: a later start hands its file to the running instance, /regserver, and the Help menu's links.
	/// </summary>
	[Collection("Designer")]
	public class ShellTests : IDisposable
	{
		private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".caze");

		public void Dispose()
		{
			UiThread.Run(DesignerTests.CloseDesigners);
			File.Delete(_file);
		}

		/// <summary>
		/// The type is looked up by name in InstanceConnector's assembly so that internal types can
		/// be reached. Only parameterless, non-public static methods can be called this way.
		/// </summary>
		private static object CallShell(string type, string method)
		{
			return typeof(InstanceConnector).Assembly.GetType("QuabeTro.Constable.Design.Shell." + type)
				.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}

		[Fact]
		public void LaterStartOpensItsFileInANewWindowOfTheFirstInstance()
		{
			AuthorizationPolicyLoader.SaveToFile(new SamplePolicy().Policy, _file);
			UiThread.Run(delegate
			{
				Assert.NotNull(DesignerTests.FirstDesigner);
				// Register runs on the UI thread, where the first designer lives. Connect and
				// Activate run on the test thread, as they would in another process.
				CallShell("InstanceConnector", "Register");
			});
			// As the later process does: connect through the saved endpoint and hand on its arguments.
			Assert.True((bool)CallShell("InstanceConnector", "IsFirstInstanceRunning"));
			((InstanceConnector)CallShell("InstanceConnector", "Connect")).Activate(new string[] { _file });
			UiThread.Run(delegate
			{
				int windows = PolicyDesignForm.GetActiveForms().Length;
				// The window count is taken before an Idle pass and again after it, and the new
				// window is expected only once Idle has run.
				Application.RaiseIdle(EventArgs.Empty);
				PolicyDesignForm[] forms = PolicyDesignForm.GetActiveForms();
				Assert.Equal(windows + 1, forms.Length);
				Assert.Equal("Documents", forms[forms.Length - 1].PolicyDocument.Policy.Id);
			});
		}

		[Fact]
		public void HelpMenuHandsItsUrlsToTheBrowser()
		{
			string path = Environment.GetEnvironmentVariable("PATH");
			// The ":" separator means a Unix-style PATH. The stubs folder is searched first, and
			// XDG_OPEN_LOG points the launches at _file, which the test reads back.
			Environment.SetEnvironmentVariable("PATH", Checkout.Folder("stubs") + ":" + path);
			Environment.SetEnvironmentVariable("XDG_OPEN_LOG", _file);
			try
			{
				UiThread.Run(delegate
				{
					DesignerTests.Field<Command>(DesignerTests.FirstDesigner, "_helpHomepage").Execute();
					DesignerTests.Field<Command>(DesignerTests.FirstDesigner, "_helpOnlineSupport").Execute();
				});
				// The loop waits up to 100 rounds of 100 ms, about 10 s, for two lines, because
				// the launches finish in other processes.
				for (int i = 0; i < 100 && (!File.Exists(_file) || File.ReadAllLines(_file).Length < 2); i++)
				{
					Thread.Sleep(100);
				}
				string[] urls = File.ReadAllLines(_file);
				// The URLs are sorted because the two launches may write their lines in either
				// order.
				Array.Sort(urls);
				Assert.Equal(new string[] { "http://www.vendor.example/caze_default.asp", "http://www.vendor.example/forums/" }, urls);
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}

		[Fact]
		public void RegServerWritesTheFileAssociation()
		{
			CallShell("ShellShim", "RegisterFileAssociation");
			using (RegistryKey extension = Registry.ClassesRoot.OpenSubKey(".caze"))
			using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(@"cazefile.2.0\shell\open\command"))
			{
				Assert.Equal("cazefile.2.0", extension.GetValue(null));
				// The open command must end with a quoted %L, the argument that carries the file
				// being opened.
				Assert.EndsWith("\" \"%L\"", (string)command.GetValue(null));
			}
		}
	}
}
