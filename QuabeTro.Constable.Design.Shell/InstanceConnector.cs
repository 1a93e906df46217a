using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Windows.Forms;

using QuabeTro.Constable.Design.Forms;

namespace QuabeTro.Constable.Design.Shell
{
	/// <summary>Represents the connector used as a proxy when operating in the context of a new running instance.</summary>
	public sealed class InstanceConnector : MarshalByRefObject
	{
		/// <summary>Well-known endpoint URI.</summary>
		private const string Uri = "QuabeTro.Constable.Design.Shell.2.0.shellhost.rem";

		/// <summary>Creates a new instance of this class.</summary>
		public InstanceConnector()
		{
		}

		/// <summary>Invokes a remote activation request on the initial instance of this application.</summary>
		public void Activate(string[] args)
		{
			// Runs in the first instance, because the caller holds a remoting proxy to its
			// singleton.
			PolicyDesignForm.RegisterRemoteOpenRequest(args);
		}

		/// <summary>
		/// Publishes this process's endpoint under the mutex name in the per-user registry, where
		/// Connect reads it back.
		/// </summary>
		internal static void Register()
		{
			// Register the IPC channel on a random local port name and save the endpoint for later reuse.
			IpcChannel channel = RegisterLoopbackChannel();
			string[] urls = channel.GetUrlsForUri(Uri);

			// Check if we got something.
			if (urls != null && urls.Length > 0)
			{
				// Save it in the registry.
				Application.UserAppDataRegistry.SetValue(EntryPoint.SharedMutexName, urls[0]);
			}

			// Register well-known instance connector type.
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(
				InstanceConnector), Uri, WellKnownObjectMode.Singleton);
		}

		/// <summary>
		/// The saved endpoint stays in the registry after shutdown, so Connect can return a proxy
		/// to a process that is gone.
		/// </summary>
		internal static void Unregister()
		{
		}

		/// <summary>
		/// Whether a first instance answers at the saved endpoint. Mono's named mutexes are private
		/// to each process, so the shell asks the endpoint as well.
		/// </summary>
		internal static bool IsFirstInstanceRunning()
		{
			try
			{
				InstanceConnector connector = Connect();
				return connector != null && connector.IsAlive;
			}
			catch (Exception)
			{
				// A stale endpoint of a process that is gone.
				return false;
			}
		}

		/// <summary>Answers through a proxy as long as the first instance runs.</summary>
		public bool IsAlive
		{
			get { return true; }
		}

		/// <summary>
		/// Returns null only when no endpoint was ever saved; a stale endpoint yields a proxy whose
		/// first call fails.
		/// </summary>
		internal static InstanceConnector Connect()
		{
			// Register client channel as necessary.
			RegisterLoopbackChannel();

			// Try to obtain saved endpoint.
			string value = Application.UserAppDataRegistry.GetValue(EntryPoint.SharedMutexName) as string;

			// Connect to remote object if found.
			if (value != null) return Activator.GetObject(typeof(InstanceConnector), value) as InstanceConnector;
			return null;
		}

		/// <summary>
		/// Every call registers a new channel with a fresh port name, so both server and client get
		/// their own.
		/// </summary>
		private static IpcChannel RegisterLoopbackChannel()
		{
			IpcChannel channel = GetChannel();
			ChannelServices.RegisterChannel(channel);
			return channel;
		}

		private static IpcChannel GetChannel()
		{
			// Create properties for the local IPC channel with a random port name, accessible to the current user only.
			IDictionary properties = new Hashtable();
			// A new GUID per process keeps port names from colliding, which is why the URL has to
			// be shared through the registry.
			properties.Add("portName", Guid.NewGuid().ToString("N"));
			// The channel is named after its port, so that a second channel in the process does
			// not clash with the first.
			properties.Add("name", properties["portName"]);
			// Only the current account may connect to the port.
			properties.Add("authorizedGroup", WindowsIdentity.GetCurrent().Name);

			// Return the configured IPC channel.
			return new IpcChannel(properties, null, null);
		}
	}
}
