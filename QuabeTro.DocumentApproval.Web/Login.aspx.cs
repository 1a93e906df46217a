// Stand-in for the Windows sign-in the pages were written for: Forms authentication against
// the users in web.config.
using System;
using System.Web.Security;

namespace QuabeTro.DocumentApproval.Web
{
	/// <summary>
	/// Signs a user in and returns to the page that asked for it.
	/// </summary>
	public class Login : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox ctlUser;
		protected System.Web.UI.WebControls.TextBox ctlPassword;
		protected System.Web.UI.WebControls.Button ctlSignIn;
		protected System.Web.UI.WebControls.Label ctlMessage;

		protected override void OnInit(EventArgs e)
		{
			ctlSignIn.Click += new EventHandler(ctlSignIn_Click);
			base.OnInit(e);
		}

		private void ctlSignIn_Click(object sender, EventArgs e)
		{
			if (FormsAuthentication.Authenticate(ctlUser.Text, ctlPassword.Text))
			{
				FormsAuthentication.RedirectFromLoginPage(ctlUser.Text, false);
			}
			else
			{
				ctlMessage.Text = "Unknown user or wrong password.";
			}
		}
	}
}
