using System.Data;
using QuabeTro.Remoting;
using QuabeTro.Constable;
using QuabeTro.Data;

namespace QuabeTro.DocumentApproval.Client
{
	///<summary>Client side proxy to invoke server.</summary>
	public class DocumentServer
	{
		///<summary>Create a new proxy to the server.</summary>
		public DocumentServer(string serverUrlOrTypeName) => _proxy = new ServerProxy(serverUrlOrTypeName);

		///<summary>Get policy for all the configurations.</summary>
		public AuthorizationPolicy GetApplicationPolicy() => (AuthorizationPolicy)_proxy.Invoke("GetApplicationPolicy");

		///<summary>Start creating a new document.</summary>
		public DataRow CreateDocument() => ((DataSet)_proxy.Invoke("CreateDocument")).Tables[0].Rows[0];

		///<summary>Request some action on the specified document.</summary>
		public DataRow ExecuteDocumentAction(string actionId, DataRow row) => ((DataSet)_proxy.Invoke("ExecuteDocumentAction", actionId, row.Table.DataSet)).Tables[0].Rows[0];

		///<summary>An existing document, identified by the supplied document id.</summary>
		public DataRow OpenDocument(string id) => ((DataSet)_proxy.Invoke("OpenDocument", id)).Tables[0].Rows[0];

		///<summary>Locate documents that match the given criteria.</summary>
		public DataTable LookupDocuments(string title, string authorUserId, string reviewerUserId, string stateId) => ((DataSet)_proxy.Invoke("LookupDocuments", DataHelper.StringFromDB(title), DataHelper.StringFromDB(authorUserId), DataHelper.StringFromDB(reviewerUserId), DataHelper.StringFromDB(stateId))).Tables[0];

		/// <summary>
		/// Every call goes through this one proxy, built from the URL or type name given to the
		/// constructor. The single-row methods assume the returned DataSet has at least one table
		/// and one row; an empty result throws instead of returning null. ExecuteDocumentAction
		/// sends the caller's whole DataSet and returns a row from a new one, not the row passed
		/// in.
		/// </summary>
		ServerProxy _proxy;
	}
}
