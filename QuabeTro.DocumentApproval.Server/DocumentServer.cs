using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Principal;
using System.Threading;
using Mono.Data.Sqlite;
using QuabeTro.Constable;
using QuabeTro.Remoting;
using Action = QuabeTro.Constable.Model.Action;

namespace QuabeTro.DocumentApproval.Server
{
	///<summary>
	/// The server side of the Document Approval sample: documents in a SQLite database, each
	/// returned with the document policy for the current user in the document's state. Created
	/// in process by its type name, or published over remoting as an IRemoteServer.
	///</summary>
	public class DocumentServer : MarshalByRefObject, IRemoteServer
	{
		/// <summary>The state of a document that is not saved yet.</summary>
		private const string NewStateId = "New";
		private const string AuthorRoleId = "Author";
		private const string DocumentColumns = "id, title, content, state_id, author_user_id, reviewer_user_id";

		///<summary>The policy for a document not created yet, for the current user.</summary>
		public AuthorizationPolicy GetApplicationPolicy()
		{
			return LoadPolicy(NewStateId, null);
		}

		///<summary>A new, unsaved document of the current user; it gets an id on its first action.</summary>
		public DataSet CreateDocument()
		{
			DataSet result = NewDocumentSet();
			AddRow(result.Tables[0], DBNull.Value, string.Empty, string.Empty, NewStateId, CurrentUser, DBNull.Value, null);
			return result;
		}

		///<summary>Opens the document with the given id; an unknown id throws.</summary>
		public DataSet OpenDocument(string id)
		{
			DataSet result = Query("SELECT " + DocumentColumns + " FROM documents WHERE id = @id", true, "@id", long.Parse(id));
			if (result.Tables[0].Rows.Count == 0)
			{
				throw new ArgumentException("No document has the id " + id + ".", "id");
			}
			return result;
		}

		///<summary>The documents whose title contains the given text and whose other columns equal the given values; null matches all.</summary>
		public DataSet LookupDocuments(string title, string authorUserId, string reviewerUserId, string stateId)
		{
			return Query("SELECT " + DocumentColumns + " FROM documents WHERE (@title IS NULL OR title LIKE '%' || @title || '%')"
				+ " AND (@author IS NULL OR author_user_id = @author) AND (@reviewer IS NULL OR reviewer_user_id = @reviewer)"
				+ " AND (@state IS NULL OR state_id = @state) ORDER BY id", false,
				"@title", title, "@author", authorUserId, "@reviewer", reviewerUserId, "@state", stateId);
		}

		///<summary>
		/// Executes the action on the sent document as the current user allows it: changes only
		/// the properties the user may change, moves the document to the action's target state and
		/// saves it, or deletes it for Delete. Returns the document as saved, or as it was deleted.
		///</summary>
		public DataSet ExecuteDocumentAction(string actionId, DataSet document)
		{
			DataRow sent = document.Tables[0].Rows[0];
			DataRow stored = (sent["id"] == DBNull.Value) ? CreateDocument().Tables[0].Rows[0] : OpenDocument(sent["id"].ToString()).Tables[0].Rows[0];
			AuthorizationPolicy policy = (AuthorizationPolicy)stored["DocPolicy"];
			Action action = policy.Actions[actionId];
			if (action == null || !policy.IsActionExecutable(action))
			{
				throw new InvalidOperationException(string.Format("{0} may not {1} this document in the state {2}.", CurrentUser, actionId, stored["state_name"]));
			}
			foreach (string column in new string[] { "title", "content" })
			{
				if (policy.IsPropertyChangeable(policy.Properties[column]))
				{
					stored[column] = sent[column];
				}
			}
			policy.ExecuteAction(action);
			using (SqliteConnection connection = Open())
			{
				if (actionId == "Delete")
				{
					Execute(connection, "DELETE FROM documents WHERE id = @id", "@id", stored["id"]);
					DataSet deleted = NewDocumentSet();
					deleted.Tables[0].ImportRow(stored);
					return deleted;
				}
				string now = DateTime.UtcNow.ToString("s");
				if (stored["id"] == DBNull.Value)
				{
					Execute(connection, "INSERT INTO documents (title, content, state_id, author_user_id, created, modified) VALUES (@title, @content, @state, @author, @now, @now)",
						"@title", stored["title"], "@content", stored["content"], "@state", policy.CurrentState.Id, "@author", CurrentUser, "@now", now);
					stored["id"] = new SqliteCommand("SELECT last_insert_rowid()", connection).ExecuteScalar();
				}
				else
				{
					// Whoever acts on a document that is not theirs does so as its reviewer.
					object reviewer = (CurrentUser == stored["author_user_id"].ToString()) ? stored["reviewer_user_id"] : CurrentUser;
					Execute(connection, "UPDATE documents SET title = @title, content = @content, state_id = @state, reviewer_user_id = @reviewer, modified = @now WHERE id = @id",
						"@title", stored["title"], "@content", stored["content"], "@state", policy.CurrentState.Id, "@reviewer", reviewer, "@now", now, "@id", stored["id"]);
				}
			}
			return OpenDocument(stored["id"].ToString());
		}

		object IRemoteServer.Invoke(string method, object[] args)
		{
			try
			{
				return GetType().GetMethod(method).Invoke(this, args);
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		private static string CurrentUser
		{
			get { return (Thread.CurrentPrincipal == null) ? string.Empty : Thread.CurrentPrincipal.Identity.Name; }
		}

		/// <summary>
		/// The document policy in the given state. Roles are the current user's, and Author only
		/// for the author of the document, or of a new one.
		/// </summary>
		private static AuthorizationPolicy LoadPolicy(string stateId, string authorUserId)
		{
			AuthorizationPolicy policy = AuthorizationPolicyLoader.LoadFromFile(Path.Combine(CodeBaseDirectory, "DocumentPolicy.caze"));
			policy.CurrentState = policy.States[stateId];
			IPrincipal user = Thread.CurrentPrincipal;
			policy.ResolveRoleMembership += delegate(object sender, ResolveRoleMembershipEventArgs e)
			{
				e.IsResolved = true;
				e.IsRoleMember = user != null && user.IsInRole(e.Role.Id)
					&& (e.Role.Id != AuthorRoleId || authorUserId == null || authorUserId == user.Identity.Name);
			};
			return policy;
		}

		/// <summary>
		/// The folder this assembly was loaded from, before any shadow copy.
		/// </summary>
		private static string CodeBaseDirectory
		{
			get { return Path.GetDirectoryName(new Uri(typeof(DocumentServer).Assembly.CodeBase).LocalPath); }
		}

		/// <summary>
		/// Opens the database named by the DocumentDatabase setting, relative to the application's
		/// folder, and creates its tables on first use.
		/// </summary>
		private static SqliteConnection Open()
		{
			string file = ConfigurationManager.AppSettings["DocumentDatabase"];
			file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (file == null) ? "documents.db" : file);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			SqliteConnection connection = new SqliteConnection("Data Source=" + file);
			connection.Open();
			using (StreamReader schema = new StreamReader(typeof(DocumentServer).Assembly.GetManifestResourceStream("Schema.sql")))
			{
				Execute(connection, schema.ReadToEnd());
			}
			return connection;
		}

		private static void Execute(SqliteConnection connection, string sql, params object[] parameters)
		{
			using (SqliteCommand command = CreateCommand(connection, sql, parameters))
			{
				command.ExecuteNonQuery();
			}
		}

		private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, object[] parameters)
		{
			SqliteCommand command = new SqliteCommand(sql, connection);
			for (int i = 0; i < parameters.Length; i += 2)
			{
				command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
			}
			return command;
		}

		/// <summary>
		/// Reads the documents the query selects, each with its state's name and, when asked,
		/// its policy.
		/// </summary>
		private static DataSet Query(string sql, bool withPolicy, params object[] parameters)
		{
			DataSet result = NewDocumentSet();
			// A list needs only the states' names, read from one copy of the policy.
			AuthorizationPolicy names = withPolicy ? null : LoadPolicy(NewStateId, null);
			using (SqliteConnection connection = Open())
			using (SqliteCommand command = CreateCommand(connection, sql, parameters))
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					AddRow(result.Tables[0], reader["id"], reader["title"], reader["content"], (string)reader["state_id"],
						reader["author_user_id"], reader["reviewer_user_id"], names);
				}
			}
			return result;
		}

		/// <summary>
		/// Adds a document row; without a shared copy of the policy for the state names, the row
		/// carries its own policy for its state and author.
		/// </summary>
		private static void AddRow(DataTable table, object id, object title, object content, string stateId, object author, object reviewer, AuthorizationPolicy names)
		{
			AuthorizationPolicy policy = names ?? LoadPolicy(stateId, author as string);
			table.Rows.Add(id, title, content, stateId, policy.States[stateId].Name, author, reviewer, (names == null) ? policy : null);
		}

		/// <summary>
		/// An empty document table; its columns are made here, so an id may be null until the
		/// document is saved. Sent over remoting in binary form, which can carry the policy.
		/// </summary>
		private static DataSet NewDocumentSet()
		{
			DataSet result = new DataSet("Documents");
			result.RemotingFormat = SerializationFormat.Binary;
			DataTable table = result.Tables.Add("documents");
			table.Columns.Add("id", typeof(long));
			foreach (string column in new string[] { "title", "content", "state_id", "state_name", "author_user_id", "reviewer_user_id" })
			{
				table.Columns.Add(column, typeof(string));
			}
			table.Columns.Add("DocPolicy", typeof(object));
			return result;
		}
	}
}
