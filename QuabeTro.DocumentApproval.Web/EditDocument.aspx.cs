using System;
using System.Diagnostics;
using System.Data;

using QuabeTro.Constable;
using QuabeTro.Constable.Model;
using Action = QuabeTro.Constable.Model.Action;

namespace QuabeTro.DocumentApproval.Web
{
	/// <summary>
	/// EditDocument page provides the ability to edit (view) a document in one
	/// of the available document states along with the ability to execute an 
	/// action, which will move the document to a new state.  The data controls
	/// for the document root properties (title and content) are enabled/disabled
	/// dynamically based on the currently-logged-in user's permissions.
	/// </summary>
	public class EditDocument : PageBase
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox ctlTitle;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label ctlState;
		protected System.Web.UI.WebControls.Panel ctlActionsPanel;
		protected System.Web.UI.WebControls.HyperLink ctlSearchDocuments;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox ctlContent;
		private DataRow _doc = null;
		private AuthorizationPolicy _docPolicy = null;
		
		/// <summary>
		/// Page load event.  Retrieves the document identified by the "id" query
		/// argument for initial page load.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event args.</param>
		private void Page_Load (object sender, System.EventArgs e)
		{
			//
			// We get the ID from the URL query on first load and then maintain it
			// in view state after that.
			//
			if (!IsPostBack)
				DocumentId = Request.QueryString["id"];
			
			// DocumentId is null only when the first request had no "id" query argument and no
			// action has stored one since, so the page starts a new document.
			if (DocumentId == null)
				_doc = DocumentServer.CreateDocument ();
			else
				_doc = DocumentServer.OpenDocument (DocumentId);

			// The policy comes with the document row and decides which actions and property edits
			// this user may make.
			_docPolicy = (AuthorizationPolicy) _doc["DocPolicy"];

			// The buttons are rebuilt on every request, postbacks included, because dynamic
			// controls are not kept between requests. The same actions in the same order give the
			// same generated IDs, which the posted-back click needs to reach DocumentAction_Click.
			GenerateActionButtons ();
			
			// Only on first load; on a postback the text boxes already hold what the user typed,
			// and this would overwrite it.
			if (!IsPostBack)
				PopulateControls ();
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

		/// <summary>
		/// Adds dynamic link buttons for each available action in the document
		/// permission policy object.
		/// </summary>
		private void GenerateActionButtons ()
		{
			Debug.Assert (_docPolicy != null);
			//
			// First clear any dynamic buttons possibly created by a previous
			// document action request.
			//
			ctlActionsPanel.Controls.Clear ();
			
			//
			// Create an HTMLTable to self-align the dynamically-named link
			// buttons within the Panel that was included in the static HTML
			// layout.
			//
			System.Web.UI.HtmlControls.HtmlTable linkButtonTable =
				new System.Web.UI.HtmlControls.HtmlTable ();
			System.Web.UI.HtmlControls.HtmlTableRow linkButtonRow =
				new System.Web.UI.HtmlControls.HtmlTableRow ();

			//
			// Gather available actions from the current document's policy
			// object and generate dynamic buttons and add to the action panel.
			//
			System.Web.UI.HtmlControls.HtmlTableCell cell;
			System.Web.UI.WebControls.LinkButton linkButton;
			
			// Each action gets its own cell in a single row; with no actions the table holds one
			// empty row.
			foreach (Action a in _docPolicy.Actions)
			{
				cell = new System.Web.UI.HtmlControls.HtmlTableCell ();
				cell.Align = "center";
				
				linkButton = CreateActionButton (a);
				cell.Controls.Add (linkButton);
				
				linkButtonRow.Cells.Add (cell);
			}

			linkButtonTable.Rows.Add (linkButtonRow);

			ctlActionsPanel.Controls.Add (linkButtonTable);

		}
		
		/// <summary>
		/// Updates the properties of the dynamic action link buttons based on the
		/// current document's permission policy.
		/// </summary>
		private void SetupActionButtons ()
		{
			Debug.Assert (_docPolicy != null);
			// Relies on GenerateActionButtons having cleared the panel and added this table as its
			// only child.
			System.Web.UI.HtmlControls.HtmlTable linkButtonTable = 
				ctlActionsPanel.Controls[0] as System.Web.UI.HtmlControls.HtmlTable;
			Debug.Assert (linkButtonTable != null && linkButtonTable.Rows.Count > 0);
			System.Web.UI.WebControls.LinkButton linkButton;
			
			foreach (System.Web.UI.HtmlControls.HtmlTableCell cell in linkButtonTable.Rows[0].Cells)
			{
				Debug.Assert (cell.Controls.Count > 0);
				Debug.Assert (cell.Controls[0] is System.Web.UI.WebControls.LinkButton);

				linkButton = cell.Controls[0] as System.Web.UI.WebControls.LinkButton;
				// Each existing button is matched to the new policy by its CommandName, which
				// holds the action Id, so its text and enabled state follow the new state.
				SetupActionButton (_docPolicy.Actions[linkButton.CommandName], linkButton);
			}
		}
		
		/// <summary>
		/// Updates the link button with appropriate text, command, title, etc.
		/// </summary>
		/// <param name="action"></param>
		/// <param name="linkButton"></param>
		private void SetupActionButton (Action action, System.Web.UI.WebControls.LinkButton linkButton)
		{
			bool enabled = _docPolicy.IsActionExecutable (action);
			
			linkButton.CommandName = action.Id;
			linkButton.Text = GetActionButtonText (action, enabled);
			linkButton.ToolTip = action.Description;
			linkButton.Click += new System.EventHandler (DocumentAction_Click);
			linkButton.Enabled = enabled;

			// Only an enabled Delete gets the prompt; if the user cancels, confirm returns false
			// and no postback happens.
			if (linkButton.Enabled && action.Id == "Delete")
			{
				linkButton.Attributes.Clear ();
				linkButton.Attributes.Add ("onclick", "return confirm('Are you sure you want to permanently delete this document?');");
			}
		}
		
		/// <summary>
		/// Creates a dynamic link button for the specified action.
		/// </summary>
		/// <param name="action"></param>
		/// <returns></returns>
		private System.Web.UI.WebControls.LinkButton CreateActionButton (Action action)
		{
			System.Web.UI.WebControls.LinkButton linkButton =
				new System.Web.UI.WebControls.LinkButton ();

			SetupActionButton (action, linkButton);
			
			return linkButton;
		}
		
		/// <summary>
		/// Composes the dynamic link button text.
		/// </summary>
		/// <param name="action">Current action.</param>
		/// <param name="isActionExecutable">true if action executable.</param>
		/// <returns>Action button text.</returns>
		private string GetActionButtonText (Action action, bool isActionExecutable)
		{
			// For Id "Approve" and Name "Approve" the result is "<img src='img/a_Approve.gif'
			// /><br>[Approve]", or "img/a_Approve_d.gif" when the action is not executable.
			string imageTag = string.Format ("<img src='img/a_{0}{1}.gif' />", action.Id,
								(isActionExecutable ? string.Empty : "_d"));
			string buttonText = string.Format ("[{0}]", action.Name);

			return string.Format ("{0}<br>{1}", imageTag, buttonText);
		}

		/// <summary>
		/// Populates all of the static and dynamic document controls with 
		/// information from the current document and the chosen action 
		/// permission policy object.
		/// </summary>
		private void PopulateControls ()
		{
			// A DBNull column value shows as an empty string here.
			ctlTitle.Text = _doc["title"].ToString ();
			ctlContent.Text = _doc["content"].ToString ();
			ctlState.Text = string.Format ("<img align='absmiddle' src='img/s_{0}.png' />&nbsp;{1}",
					_doc["state_id"], _doc["state_name"]);

			System.Web.UI.WebControls.TextBox txtBox;
			
			foreach (Property p in _docPolicy.Properties)
			{
				// Property X is tied to the text box with ID "ctlX"; properties with no matching
				// TextBox are skipped.
				txtBox = FindControl ("ctl" + p.Id) as System.Web.UI.WebControls.TextBox;
				if (txtBox != null)
					txtBox.Enabled = _docPolicy.IsPropertyChangeable (p);
			}
		}
		
		/// <summary>
		/// ID of the current document.  Persists between post backs using the
		/// page's ViewState collection.
		/// </summary>
		private string DocumentId
		{
			get
			{
				// Null until an "id" query argument or an executed action has set it.
				return (string) ViewState["id"];
			}
			set
			{
				ViewState["id"] = value;
			}
		}

		/// <summary>
		/// Delegate for the click event on the action links.  On click, calls
		/// the server to execute the action and update the current document's
		/// state.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event args.</param>
		private void DocumentAction_Click (object sender, System.EventArgs e)
		{
			Debug.Assert (sender is System.Web.UI.WebControls.LinkButton);
			System.Web.UI.WebControls.LinkButton actionLink = (System.Web.UI.WebControls.LinkButton) sender;
			
			// Update the document values in case the user modified them and then
			// hit a state change button.
			_doc["title"] = ctlTitle.Text;
			_doc["content"] = ctlContent.Text;
			
			// The returned row replaces the local one and carries the new state and policy.
			_doc = DocumentServer.ExecuteDocumentAction (actionLink.CommandName, _doc);

			// Server.Transfer ends this request, so nothing below runs for a deleted document.
			if (actionLink.CommandName == "Delete")
				Server.Transfer ("ViewDocuments.aspx");		// Redirect
			
			// After a new document's first action the row has an id; storing it makes later
			// postbacks open that document instead of creating another.
			DocumentId = _doc["id"].ToString ();
			_docPolicy = (AuthorizationPolicy) _doc["DocPolicy"];
			
			// The buttons built in Page_Load are updated in place rather than rebuilt; only their
			// text, enabled state and prompt change.
			SetupActionButtons ();
			// This runs even on a postback, since the new state can change which properties may be
			// edited.
			PopulateControls ();
		}
	}
}
