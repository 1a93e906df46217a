namespace QuabeTro.Constable.Design.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using QuabeTro.ComponentModel;
	using QuabeTro.Constable;
	using QuabeTro.Constable.Design.Persistence;
	using QuabeTro.Windows.Forms;
	using QuabeTro.Windows.Forms.CommandManagement;

	/// <summary>
	/// This is the policy statistics window.
	/// Accepts a document and will display appropriate information within it.
	/// </summary>
	public class PolicyStatisticsForm : Form, IPolicyDesignExtension
	{
		/// <summary>
		/// Read-only, multiline box that holds the formatted counts; Refresh rewrites it as a
		/// whole.
		/// </summary>
		private TextBox _stats;
		private CommandManager _commandManager;
		private QuabeTro.Windows.Forms.CommandManagement.Command _showStats;
		private IContainer components;

		/// <summary>
		/// Set only by ShutDown, so OnClosing can tell a shutdown from the user closing the panel.
		/// </summary>
		private bool _shuttingDown;
		/// <summary>
		/// Dirty flag set by document swaps, policy changes and Initialize. It is cleared only in
		/// Refresh, so any number of changes before the next command-state pass cost one redraw.
		/// </summary>
		private bool _refreshNeeded;

		private ControlLayoutRestorer _layout;
		private PolicyDocument _document;

		public PolicyStatisticsForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._stats = new System.Windows.Forms.TextBox();
			this._commandManager = new QuabeTro.Windows.Forms.CommandManagement.CommandManager();
			this._showStats = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
			this.SuspendLayout();
			// 
			// _stats
			// 
			this._stats.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._stats.Dock = System.Windows.Forms.DockStyle.Fill;
			this._stats.Location = new System.Drawing.Point(4, 4);
			this._stats.Multiline = true;
			this._stats.Name = "_stats";
			this._stats.ReadOnly = true;
			this._stats.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this._stats.Size = new System.Drawing.Size(260, 172);
			this._stats.TabIndex = 0;
			this._stats.Text = "";
			// 
			// _commandManager
			// 
			this._commandManager.Commands.AddRange(new QuabeTro.Windows.Forms.CommandManagement.Command[] {
																											  this._showStats});
			this._commandManager.RefreshCommandState += new System.EventHandler(this._commandManager_RefreshCommandState);
			// 
			// _showStats
			// 
			this._showStats.Name = "_showStats";
			this._showStats.SharedImageKey = null;
			this._showStats.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._showStats_CommandExecuted);
			// 
			// PolicyStatisticsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(268, 180);
			this.Controls.Add(this._stats);
			this.DockPadding.All = 4;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.Name = "PolicyStatisticsForm";
			this._layout.SetRestoreLayout(this, true);
			this.ShowInTaskbar = false;
			this.Text = "PolicyStatisticsForm";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PolicyStatisticsForm_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		// -------------------------------------------------------------------------		
		public override void Refresh()
		{
			// Refresh is used as the data display mechanism - keep it.
			_refreshNeeded = false;

			// With no document, the caption and body fall back to the empty-state resource
			// strings.
			if (null == _document)
			{
				this.Text = ResHelper.GetString("Info.PolicyStatsEmptyCaption");
				_stats.Text = ResHelper.GetString("Info.NoPolicyDocument");
			}
			else
			{
				this.Text = ResHelper.GetString("Info.PolicyStatsCaption", _document.Policy);
				_stats.Text = GetStatsText();
			}
			base.Refresh();
		}

		// -------------------------------------------------------------------------		
		protected virtual string GetStatsText()
		{
			if(null == _document)
				return "";

			AuthorizationPolicy policy = _document.Policy;
			// The seventh argument is the rule total and the eighth is the grand total of all six
			// counts. For example, 2 action rules and 3 property rules give 5 rules, and with 4
			// roles, 1 state, 6 actions and 2 properties the grand total is 18.
			string statsText = ResHelper.GetString("Info.PolicyStatsText", 
				policy.Roles.Count, 
				policy.States.Count, 
				policy.Actions.Count, 
				policy.Properties.Count,
				policy.ActionRules.Count,
				policy.PropertyRules.Count,
				policy.ActionRules.Count + policy.PropertyRules.Count,
				policy.Roles.Count + policy.States.Count + policy.Actions.Count + policy.Properties.Count + policy.ActionRules.Count + policy.PropertyRules.Count
				);

			// The resource text carries literal backslash-n pairs, which become real line breaks
			// here.
			return statsText.Replace("\\n", Environment.NewLine);

		}

		#region IPolicyDesignExtension Members

		public void Initialize(IPolicyDesignHost host)
		{
			// The host must be a Form, or this cast throws.
			this.Owner = (Form)host;
			MenuItem viewMenu = host.GetHostMenu(PolicyDesignHostMenuItem.View);
			// Without a View menu no menu item is added, and the method returns before the refresh
			// flag is set.
			if (null == viewMenu)
				return;

			MenuItem statsMenu = new MenuItem(ResHelper.GetString("Menu.ViewPolicyStats"));
			_commandManager.SetCommand(statsMenu, _showStats);

			// A separator is added only when items already exist, so the menu never starts with
			// one.
			if (viewMenu.MenuItems.Count > 0)
				viewMenu.MenuItems.Add(new MenuItem("-"));

			viewMenu.MenuItems.Add(statsMenu);

			_refreshNeeded = true;
		}

		/// <summary>
		/// The current policy design document.
		/// </summary>
		public PolicyDocument PolicyDocument
		{
			get { return _document; }
			set
			{
				// Unhook the old policy first, so a replaced document no longer marks this panel
				// dirty. Any document assigned must have a non-null Policy.
				if (null != _document)
					_document.Policy.InstanceChanged -= new ChangeEventHandler(Policy_InstanceChanged);

				_document = value;

				if (null != _document)
					_document.Policy.InstanceChanged += new ChangeEventHandler(Policy_InstanceChanged);

				_refreshNeeded = true;
			}			
		}

		/// <summary>
		/// Called by the parent designer form to shut down the panel (for application cleanup).
		/// </summary>
		public void ShutDown()
		{
			_shuttingDown = true;
			this.Close();
		}
		#endregion

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);

			// If we're told to shut, then we actually do it.
			if(_shuttingDown)
			{
				e.Cancel = false;
				return;
			}

			// Otherwise, this is the user trying to close the panel directly. In this
			// case, just hide the window and cancel the close for now. We'll shut down
			// when the parent form asks us to with a call to ShutDown.
			e.Cancel = true;
			this.Hide();
		}

		private void Policy_InstanceChanged(object sender, ChangeEventArgs e)
		{
			_refreshNeeded = true;
		}

		private void PolicyStatisticsForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Handle ESC key to hide.
			if(Keys.Escape == e.KeyData)
			{
				e.Handled = true;
				this.Hide();
			}
		}

		private void _commandManager_RefreshCommandState(object sender, EventArgs e)
		{
			// Link the menu item/toolbar button state to the window Visible state.
			_showStats.Enabled = true;
			// The menu check mark mirrors whether the panel is currently shown.
			_showStats.Checked = this.Visible;

			// Refresh in "delayed" mode rather than directly from Policy_InstanceChanged.
			if(_refreshNeeded)
				this.Refresh();

		}

		private void _showStats_CommandExecuted(object sender, CommandEventArgs e)
		{
			if(this.Visible)
				this.Hide();
			else
			{
				this.Show();
				this.Activate();
			}
		}

	}

}
