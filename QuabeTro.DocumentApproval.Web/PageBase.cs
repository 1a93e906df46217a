using System.Configuration;
using QuabeTro.DocumentApproval.Client;

namespace QuabeTro.DocumentApproval.Web
{
	/// <summary>
	/// Base of the pages: gives them the document server that the DocumentServer setting of
	/// web.config names, by type name or URL.
	/// </summary>
	public class PageBase : System.Web.UI.Page
	{
		private DocumentServer _documentServer;

		protected DocumentServer DocumentServer
		{
			get
			{
				if (_documentServer == null)
				{
					_documentServer = new DocumentServer(ConfigurationManager.AppSettings["DocumentServer"]);
				}
				return _documentServer;
			}
		}
	}
}
