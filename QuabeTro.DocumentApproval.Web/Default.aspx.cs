using System;

namespace QuabeTro.DocumentApproval.Web
{
	/// <summary>
	/// Default (empty) page that redirects to the ViewDocuments.aspx page on
	/// initial load.
	/// </summary>
	public class _Default : System.Web.UI.Page
	{
		/// <summary>
		/// Page load event.  Simply transfers control to ViewDocuments.aspx.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event args.</param>
		private void Page_Load (object sender, System.EventArgs e)
		{
			// The transfer happens on the server, so the browser still shows Default.aspx; passing
			// false means the query string and form fields are not handed on to
			// ViewDocuments.aspx.
			Server.Transfer ("ViewDocuments.aspx", false);
		}

		/// <summary>
		/// Page initialization.
		/// </summary>
		/// <param name="e">Event args.</param>
		protected override void OnInit (EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent ();
			base.OnInit (e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{    
			Load += new System.EventHandler (Page_Load);
		}
	}
}
