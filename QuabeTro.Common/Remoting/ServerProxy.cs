using System;
using System.Data;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace QuabeTro.Remoting
{
	/// <summary>
	/// Calls a server's methods by name. A string with "://" is the URL of a remote IRemoteServer;
	/// anything else is the type name of a server created in this process.
	/// </summary>
	public class ServerProxy
	{
		private string _serverUrlOrTypeName;
		private object _server;

		public ServerProxy(string serverUrlOrTypeName)
		{
			if (serverUrlOrTypeName == null)
			{
				throw new ArgumentNullException("serverUrlOrTypeName");
			}
			_serverUrlOrTypeName = serverUrlOrTypeName;
		}

		private bool IsUrl
		{
			get { return _serverUrlOrTypeName.IndexOf("://") >= 0; }
		}

		public object Invoke(string method, params object[] args)
		{
			if (this.IsUrl)
			{
				// DataSets cross the channel in binary form: the XML form cannot carry object columns.
				foreach (object arg in args)
				{
					if (arg is DataSet)
					{
						((DataSet)arg).RemotingFormat = SerializationFormat.Binary;
					}
				}
				IRemoteServer remote = (IRemoteServer)Activator.GetObject(typeof(IRemoteServer), _serverUrlOrTypeName);
				return remote.Invoke(method, args);
			}
			if (_server == null)
			{
				_server = Activator.CreateInstance(Type.GetType(_serverUrlOrTypeName, true));
			}
			MethodInfo info = _server.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
			if (info == null)
			{
				throw new MissingMethodException(_server.GetType().FullName, method);
			}
			try
			{
				return info.Invoke(_server, args);
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}
	}
}
