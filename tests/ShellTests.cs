using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using QuabeTro.Constable;
using QuabeTro.Constable.Design.Forms;
using QuabeTro.Constable.Design.Shell;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The designer shell: a later start hands its file to the running instance, and /regserver.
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
				CallShell("InstanceConnector", "Register");
			});
			// As the later process does: connect through the saved endpoint and hand on its arguments.
			Assert.True((bool)CallShell("InstanceConnector", "IsFirstInstanceRunning"));
			((InstanceConnector)CallShell("InstanceConnector", "Connect")).Activate(new string[] { _file });
			UiThread.Run(delegate
			{
				int windows = PolicyDesignForm.GetActiveForms().Length;
				Application.RaiseIdle(EventArgs.Empty);
				PolicyDesignForm[] forms = PolicyDesignForm.GetActiveForms();
				Assert.Equal(windows + 1, forms.Length);
				Assert.Equal("Documents", forms[forms.Length - 1].PolicyDocument.Policy.Id);
			});
		}

		[Fact]
		public void RegServerWritesTheFileAssociation()
		{
			CallShell("ShellShim", "RegisterFileAssociation");
			using (RegistryKey extension = Registry.ClassesRoot.OpenSubKey(".caze"))
			using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(@"cazefile.2.0\shell\open\command"))
			{
				Assert.Equal("cazefile.2.0", extension.GetValue(null));
				Assert.EndsWith("\" \"%L\"", (string)command.GetValue(null));
			}
		}
	}
}
