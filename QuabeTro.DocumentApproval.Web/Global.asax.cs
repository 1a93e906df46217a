// Stand-in for the Windows sign-in the pages were written for: after Forms authentication it
// gives the signed-in user the roles that the "roles:<user>" settings of web.config list.
using System;
using System.Configuration;
using System.Security.Principal;
using System.Threading;
using System.Web;

namespace QuabeTro.DocumentApproval.Web
{
	/// <summary>
	/// The web application: sets the roles of each signed-in request.
	/// </summary>
	public class Global : HttpApplication
	{
		protected void Application_AuthenticateRequest(object sender, EventArgs e)
		{
			if (Context.User == null || !Context.User.Identity.IsAuthenticated)
			{
				return;
			}
			string roles = ConfigurationManager.AppSettings["roles:" + Context.User.Identity.Name];
			Context.User = new GenericPrincipal(Context.User.Identity, (roles == null) ? new string[0] : roles.Split(','));
			Thread.CurrentPrincipal = Context.User;
		}
	}
}
