using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using QuabeTro.Constable.Design.Forms;

namespace QuabeTro.Constable.Design.Shell
{
	/// <summary>Represents the Constable Policy Design Shell application.</summary>
	public sealed class EntryPoint
	{
		/// <summary>Gets the shared mutex used to synchronize instances of the Constable Policy Design Shell.</summary>
		internal const string SharedMutexName = "QuabeTro.Constable.Design.Shell.2.0.shellhost";

		/// <summary>Programmatically initializes the application's entry point.</summary>
		[STAThread]
		public static void Main(string[] args)
		{
			bool createdNew;
			// The mutex is owned only when createdNew is true and is held until Main returns, so
			// the first instance keeps it for the whole message loop.
			using (new Mutex(true, SharedMutexName, out createdNew))
			{
				if (createdNew && !InstanceConnector.IsFirstInstanceRunning())
				{
					// The first instance hosts the connector and the application context.
					FirstInstanceStartup(args);
				}
				else
				{
					// A later instance only forwards its arguments and exits once the using block
					// ends.
					NextInstanceStartup(args);
				}
			}
		}

		/// <summary>Invokes the startup sequence of the first instance of the shell.</summary>
		private static void FirstInstanceStartup(string[] args)
		{
			// Register file association, if requested.
			try
			{
				// A "/regserver" switch is compared without regard to case and must be the first
				// argument.
				if (args != null && args.Length > 0 && String.Compare(args[0], "/regserver", true, CultureInfo.InvariantCulture) == 0)
				{
					ShellShim.RegisterFileAssociation();
				}
			}
			catch (Exception ex)
			{
				// A failed registration is reported but startup continues.
				DesignHelper.ShowError("Cannot register authorization policy file association. The error was: " +
					ex.Message, ex, null);
			}

			// Create and register the instance connector.
			InstanceConnector.Register();
			// The context is created before any file is opened, since GetActiveForms is queried
			// right after.
			ApplicationContext applicationContext = new PolicyDesignApplicationContext();

			// Skip if /regserver was used.
			if (args != null && args.Length > 0 && String.Compare(args[0], "/regserver", true, CultureInfo.InvariantCulture) != 0)
			{
				// Open a file if on the command line.
				try
				{
					// With no active form the file argument is dropped without an error.
					PolicyDesignForm[] forms = PolicyDesignForm.GetActiveForms();
					if (forms != null && forms.Length > 0)
					{
						// The first argument is taken as the file path; any further arguments are
						// ignored.
						forms[0].OpenPolicyFile(args[0]);
					}
				}
				catch (Exception ex)
				{
					DesignHelper.ShowError(ex);
				}
			}

			// Run the main shell application.
			Application.Run(applicationContext);

			// Unregister instance connector.
			InstanceConnector.Unregister();
		}

		/// <summary>Invokes the startup sequence of the next instance of the shell.</summary>
		private static void NextInstanceStartup(string[] args)
		{
			// Connect to first instance.
			InstanceConnector connector = InstanceConnector.Connect();

			// If no connector was obtained - unexpected - become first instance.
			if (connector == null)
			{
				// Without a saved endpoint this process starts up as a first instance although it
				// does not own the mutex.
				FirstInstanceStartup(args);
				return;
			}

			// Send the activation request containing file association info, if any to the first instance.
			connector.Activate(args);
		}

		// Prevent instances of this class from being created.
		EntryPoint()
		{
		}
	}
}
