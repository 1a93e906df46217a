/*
 * Walks documents through the approval workflow using the client DocumentServer class. The server
 * is created in process by type name, and one test also reaches it over an IPC remoting channel.
 * Each test signs in by replacing the thread principal, and Dispose restores the principal saved
 * when the test instance was built, so role changes do not leak into other tests. Documents travel
 * as DataRows, and their DocPolicy column carries the AuthorizationPolicy that decides which
 * actions are offered.
 */
using System;
using System.Data;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Threading;
using QuabeTro.Constable;
using QuabeTro.DocumentApproval.Client;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The document server through the client, as the pages use it, with the shipped policy.
	/// </summary>
	public class DocumentServerTests : IDisposable
	{
		/// <summary>
		/// Assembly-qualified type name. It is passed to the client constructor here, and the
		/// remoting test resolves it with Type.GetType to publish the same class.
		/// </summary>
		private const string ServerType = "QuabeTro.DocumentApproval.Server.DocumentServer, QuabeTro.DocumentApproval.Server";
		/// <summary>
		/// Captured at construction, before any SignIn, so Dispose can put it back.
		/// </summary>
		private readonly IPrincipal _saved = Thread.CurrentPrincipal;
		private readonly DocumentServer _server = new DocumentServer(ServerType);

		public void Dispose()
		{
			Thread.CurrentPrincipal = _saved;
		}

		private static void SignIn(string user, string role)
		{
			// The given name becomes the principal's identity, and the single role becomes its
			// only role.
			Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(user), new string[] { role });
		}

		private static bool Can(DataRow document, string actionId)
		{
			// Asks the policy held in the row's DocPolicy column whether the action is allowed.
			return ((AuthorizationPolicy)document["DocPolicy"]).IsActionExecutable(actionId);
		}

		[Fact]
		public void DocumentsMoveThroughTheirStatesAsThePolicyAllows()
		{
			SignIn("alice", "Author");
			Assert.True(_server.GetApplicationPolicy().IsActionExecutable("CreateDocument"));
			DataRow document = _server.CreateDocument();
			// A new row has no id until CreateDocument runs on the server, and it starts in state
			// New.
			Assert.Equal(DBNull.Value, document["id"]);
			Assert.Equal("New", document["state_id"]);
			// A GUID in the title keeps lookups from matching documents left by earlier runs.
			string title = "Budget " + Guid.NewGuid();
			document["title"] = title;
			document = _server.ExecuteDocumentAction("CreateDocument", document);
			string id = document["id"].ToString();
			Assert.Equal("Draft", document["state_id"]);
			Assert.True(Can(document, "Submit"));
			document = _server.ExecuteDocumentAction("Submit", document);
			Assert.Equal("Awaiting review", document["state_name"]);

			SignIn("bob", "Author");
			// Another author can open the document but is not offered Delete.
			Assert.False(Can(_server.OpenDocument(id), "Delete"));
			SignIn("rita", "Reviewer");
			Assert.False(_server.GetApplicationPolicy().IsActionExecutable("CreateDocument"));
			document = _server.OpenDocument(id);
			Assert.True(Can(document, "Approve"));
			// The reviewer's title edit is expected to be dropped: the saved title stays the
			// author's.
			document["title"] = "Changed by the reviewer";
			document = _server.ExecuteDocumentAction("Approve", document);
			Assert.Equal("Approved", document["state_id"]);
			Assert.Equal(title, document["title"]);
			Assert.Equal("rita", document["reviewer_user_id"]);
			// Once the document is Approved, Reject is refused with an exception.
			Assert.Throws<InvalidOperationException>(() => _server.ExecuteDocumentAction("Reject", document));

			// Substring(7) drops the leading "Budget ", so the lookup matches on part of the
			// title. With rita and Approved, exactly this document is found; with the full title
			// and bob, none is.
			DataTable found = _server.LookupDocuments(title.Substring(7), null, "rita", "Approved");
			Assert.Equal(id, ((DataRow)Assert.Single(found.Rows))["id"].ToString());
			Assert.Empty(_server.LookupDocuments(title, "bob", null, null).Rows);
		}

		[Fact]
		public void DeleteRemovesTheDocumentButReturnsIt()
		{
			SignIn("alice", "Author");
			DataRow document = _server.ExecuteDocumentAction("CreateDocument", _server.CreateDocument());
			string id = document["id"].ToString();
			// Delete returns the removed row, and opening its id afterwards throws
			// ArgumentException.
			document = _server.ExecuteDocumentAction("Delete", document);
			Assert.Equal(id, document["id"].ToString());
			Assert.Throws<ArgumentException>(() => _server.OpenDocument(id));
		}

		[Fact]
		public void ClientReachesAServerPublishedOverRemoting()
		{
			SignIn("alice", "Author");
			string id = _server.ExecuteDocumentAction("CreateDocument", _server.CreateDocument())["id"].ToString();
			// A unique channel name keeps runs from colliding on the IPC port.
			IpcChannel channel = new IpcChannel("docapproval-" + Guid.NewGuid().ToString("N"));
			// Registered with security off. The finally block unregisters the channel even if an
			// assertion fails.
			ChannelServices.RegisterChannel(channel, false);
			try
			{
				// Singleton mode makes one server object serve every call to this URI.
				RemotingConfiguration.RegisterWellKnownServiceType(Type.GetType(ServerType), "DocumentServer.rem", WellKnownObjectMode.Singleton);
				DocumentServer remote = new DocumentServer(channel.GetUrlsForUri("DocumentServer.rem")[0]);
				Assert.NotNull(remote.GetApplicationPolicy().States["Approved"]);
				Assert.Equal("New", remote.CreateDocument()["state_id"]);
				DataRow document = remote.OpenDocument(id);
				Assert.Equal("Draft", document["state_id"]);
				Assert.IsType<AuthorizationPolicy>(document["DocPolicy"]);
				// The looked-up table is filtered by the document's id, with the id written
				// unquoted in the expression, and exactly one row must match.
				Assert.Single(remote.LookupDocuments(null, null, null, null).Select("id = " + id));
			}
			finally
			{
				ChannelServices.UnregisterChannel(channel);
			}
		}
	}
}
