using System;
using QuabeTro.Constable;
using QuabeTro.Constable.Model;

namespace QuabeTro.DocumentApproval.Web
{
	/// <summary>
	/// Page that displays the search results from the document database.
	/// </summary>
	public class ViewDocuments : PageBase
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Button ctlSearch;
		protected System.Web.UI.WebControls.DataGrid ctlDocuments;
		protected System.Web.UI.WebControls.Panel ctlSearchPanel;
		protected System.Web.UI.WebControls.HyperLink ctlCreateDocument;
		protected System.Web.UI.WebControls.TextBox ctlTitle;
		
		/// <summary>
		/// Page load event.  Checks authorization to create a new document and
		/// performs the initial search.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event args.</param>
		private void Page_Load (object sender, System.EventArgs e)
		{
			// On postbacks the grid and link keep their values through view state; the search
			// button runs its own search.
			if (!IsPostBack)
			{
				AuthorizationPolicy appPolicy = DocumentServer.GetApplicationPolicy ();
				// Creation is checked against the application-wide policy, since there is no
				// document yet.
				ctlCreateDocument.Enabled = appPolicy.IsActionExecutable ("CreateDocument");
				
				DoSearch ();
			}
		}

		/// <summary>
		/// Page initialization.
		/// </summary>
		/// <param name="e">Event args.</param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
			this.ctlSearch.Click += new System.EventHandler(this.ctlSearch_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		/// <summary>
		/// Delegate for search button.  Performs a search of the document database
		/// and populates the search panel's data grid.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event args.</param>
		private void ctlSearch_Click (object sender, System.EventArgs e)
		{
			DoSearch ();
		}
		
		/// <summary>
		/// Binds the grid to documents matching the title box; the other three lookup criteria are
		/// passed as null.
		/// </summary>
		private void DoSearch ()
		{
			ctlDocuments.DataSource = DocumentServer.LookupDocuments (ctlTitle.Text, null, null, null);
			ctlDocuments.DataBind ();
		}
	}
}
