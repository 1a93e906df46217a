/*
 * Shows an authorization policy as a simulation surface. The top panel gets one button per
 * distinct action among the rules that GetDefinedActionRules returns, and the bottom panel gets a
 * label and text box per property rule. Clicking a button executes that action, and a shared
 * context menu on every button and text box flips the owning rule's IsEnabled; each control
 * carries its rule in Tag. Rebuilding is deferred: the Policy setter and the policy's change
 * events only set a flag, and the command manager's RefreshCommandState event calls Refresh while
 * that flag is set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuabeTro.Windows.Forms.CommandManagement;
using QuabeTro.Constable.Model;

namespace QuabeTro.Constable.Design.Controls
{
	#region class PolicySimulationViewFormControl

	/// <summary>
	/// A control that allow the developer to interact with an instance of an authorization
	/// class.
	/// </summary>
	public sealed class PolicySimulationViewFormControl : UserControl,
		IPolicySimulationView, ISupportInitialize
	{
		#region class ReadOnlyButton

		/// <summary>
		/// Looks disabled while staying enabled as a Windows Forms control, so it still gets mouse
		/// input such as the right-click that opens the rule menu; while ReadOnly is set, OnClick
		/// swallows clicks and the text is grey.
		/// </summary>
		private class ReadOnlyButton : Button
		{
			private bool _readOnly;

			/// <summary>
			/// Hides Control.Enabled rather than overriding it, so only code holding a
			/// ReadOnlyButton reference reaches this; through a Button or Control reference the
			/// real Enabled is used.
			/// </summary>
			new public bool Enabled
			{
				get
				{
					return !_readOnly;
				}
				set
				{
					ReadOnly = !value;
				}
			}

			public bool ReadOnly
			{
				get
				{
					return _readOnly;
				}
				set
				{
					_readOnly = value;
					ForeColor = _readOnly ? SystemColors.GrayText : SystemColors.ControlText;
				}
			}

			protected override void OnClick(EventArgs e)
			{
				if (ReadOnly)
					return;
				base.OnClick (e);
			}
		}

		#endregion

		private System.Windows.Forms.Panel _mainPanel;
		private System.Windows.Forms.Panel _topPanel;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel _bottomPanel;
		private System.Windows.Forms.ToolTip _toolTips;
		private QuabeTro.Windows.Forms.ControlLayoutRestorer _layout;
		private ContextMenu _ruleMenu;
		private MenuItem _enableRule;
		private QuabeTro.Windows.Forms.CommandManagement.CommandManager _commandManager;
		private System.ComponentModel.IContainer components;

		// --- FIELD(S) ---
		private QuabeTro.Constable.Model.RuleBase _contextMenuRule;
		/// <summary>
		/// Set by the Policy setter and the policy event handlers, cleared at the start of Refresh,
		/// and tested by the RefreshCommandState handler, so many changes lead to a single rebuild.
		/// </summary>
		private bool _refreshNeeded;
		private QuabeTro.Constable.AuthorizationPolicy _policy;

		public PolicySimulationViewFormControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._mainPanel = new System.Windows.Forms.Panel();
			this._bottomPanel = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this._topPanel = new System.Windows.Forms.Panel();
			this._toolTips = new System.Windows.Forms.ToolTip(this.components);
			this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
			this._ruleMenu = new System.Windows.Forms.ContextMenu();
			this._enableRule = new System.Windows.Forms.MenuItem();
			this._commandManager = new QuabeTro.Windows.Forms.CommandManagement.CommandManager();
			this._mainPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).BeginInit();
			this.SuspendLayout();
			// 
			// _mainPanel
			// 
			this._mainPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._mainPanel.Controls.Add(this._bottomPanel);
			this._mainPanel.Controls.Add(this.splitter1);
			this._mainPanel.Controls.Add(this._topPanel);
			this._mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._mainPanel.Location = new System.Drawing.Point(0, 0);
			this._mainPanel.Name = "_mainPanel";
			this._mainPanel.Size = new System.Drawing.Size(552, 376);
			this._mainPanel.TabIndex = 0;
			// 
			// _bottomPanel
			// 
			this._bottomPanel.AutoScroll = true;
			this._bottomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._bottomPanel.Location = new System.Drawing.Point(0, 60);
			this._bottomPanel.Name = "_bottomPanel";
			this._bottomPanel.Size = new System.Drawing.Size(550, 314);
			this._bottomPanel.TabIndex = 2;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 56);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(550, 4);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// _topPanel
			// 
			this._topPanel.AutoScroll = true;
			this._topPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this._topPanel.Location = new System.Drawing.Point(0, 0);
			this._topPanel.Name = "_topPanel";
			this._layout.SetRestoreLayout(this._topPanel, true);
			this._topPanel.Size = new System.Drawing.Size(550, 56);
            this._topPanel.TabIndex = 0;
            
            // ContextMenu
            this._ruleMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this._enableRule });
            this._ruleMenu.Popup += new EventHandler(_ruleMenu_Popup);
            // _enableRule
            this._enableRule.Index = 0;
            this._enableRule.Text = "[enable]";
            this._enableRule.Click += new EventHandler(_enableRule_Click);
            // _commandManager
            this._commandManager.RefreshCommandState += new System.EventHandler(this._commandManager_RefreshCommandState);
            // User Control
			this.Controls.Add(this._mainPanel);
			this.Name = "PolicySimulationViewFormControl";
			this.Size = new System.Drawing.Size(552, 376);
			this._mainPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		void ISupportInitialize.BeginInit()
		{
			((ISupportInitialize)_layout).BeginInit();
		}

		void ISupportInitialize.EndInit()
		{
			((ISupportInitialize)_layout).EndInit();
		}

		#region IPolicySimulationView Members

		public QuabeTro.Constable.AuthorizationPolicy Policy
		{
			get
			{
				return _policy;
			}
			set
			{
				// Detaches from the old policy first so it no longer marks this view dirty;
				// assigning the same instance again removes and re-adds the handlers, leaving one
				// subscription.
				if (_policy != null)
				{
					_policy.AuthorizationContextChanged -= new EventHandler(_policy_AuthorizationContextChanged);
					_policy.InstanceChanged -= new QuabeTro.ComponentModel.ChangeEventHandler(_policy_InstanceChanged);
				}

				_policy = value;

				if (_policy != null)
				{
					_policy.AuthorizationContextChanged += new EventHandler(_policy_AuthorizationContextChanged);
					_policy.InstanceChanged += new QuabeTro.ComponentModel.ChangeEventHandler(_policy_InstanceChanged);
				}

				_refreshNeeded = true;
			}
		}
		
		#endregion

		#region IFormViewControl Members

		public object ViewProperties
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region overrides
		public override string ToString()
		{
			return ResHelper.GetString("Info.FormPolicySimulationView");
		}

		public override void Refresh()
		{
			// Cleared before rebuilding, so a change event raised during the rebuild marks the
			// view dirty again instead of being lost.
			_refreshNeeded = false;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				
				base.SuspendLayout();

				RefreshCommands();
				RefreshProperties();

				base.Refresh();
			}
			finally
			{
				base.ResumeLayout ();
				Cursor.Current = Cursors.Default;
			}
		}
		#endregion

		#region command handling
		private void RefreshCommands()
		{
			_topPanel.Controls.Clear();

			if (_policy == null)
				return;

			ActionRuleCollection coll = _policy.GetDefinedActionRules(VisibleOption.Visible, EnabledOption.Enabled);

			if (coll.Count == 0)
			{
				_topPanel.Controls.Add(CreateInfoLabel(ResHelper.GetString("Info.NoExecutableActionsAvailable")));
				return;
			}
			
			// All buttons go in one row: top stays at the margin and left advances by each width
			// plus 4, so two 75-pixel buttons land at 4 and 83.
			int margin = 4;
			int left = margin;
			int top = margin;

			ArrayList visible = new ArrayList ();
			foreach (ActionRule rule in coll)
			{
				// Several rules may name the same action; only the first gets a button, and its
				// rule is what the button's Tag and context menu act on.
				if (visible.Contains (rule.Action))
					continue;

				visible.Add (rule.Action);

				ReadOnlyButton button = new ReadOnlyButton ();
				button.Text = rule.Action.ToString ();
				button.Tag = rule;
				button.ContextMenu = _ruleMenu;
				button.Left = left;
				button.Top = top;
				button.Click += new EventHandler(ActionRuleButtonClick);
				// A rule with IsEnabled false still gets a button, greyed and click-suppressed, so
				// the context menu can enable it again.
				button.ReadOnly = ! rule.IsEnabled
					;
				_toolTips.SetToolTip (button, ResHelper.GetString("Info.ExecuteActionButtonTip", rule.Action));
				left += button.Width + margin;

				_topPanel.Controls.Add(button);
			}
		}
		#endregion

		#region properties handling
		private void RefreshProperties()
		{
			_bottomPanel.Controls.Clear();

			if (_policy == null)
				return;

			PropertyRuleCollection coll = _policy.GetDefinedPropertyRules(VisibleOption.Visible, EnabledOption.Enabled);

			if (coll.Count == 0)
			{
				_bottomPanel.Controls.Add(CreateInfoLabel(ResHelper.GetString("Info.NoChangeablePropertiesAvailable")));
				return;
			}

			int margin = 4;
			int left = margin;
			int top = margin;
			int labelMaxWidth = 0;
			foreach (PropertyRule rule in coll)
			{
				Label label = new Label();
				label.Location = new Point (left, top);
				label.AutoSize = true;
				label.Text = rule.Property.ToString() + ":";
				if (labelMaxWidth < label.Width)
					labelMaxWidth = label.Width;

				TextBox edit = new TextBox ();
				edit.Tag = rule;
				edit.ContextMenu = _ruleMenu;
				// The label keeps its text box so the second pass can find the pair; the text
				// box's Tag holds the rule for the context menu.
				label.Tag = edit;

				edit.Location = new Point (left + label.Width + margin, label.Top);
				edit.Text = ResHelper.GetString("Info.PropertyValueText", rule.Property.ToString());
				if (rule.IsEnabled)
				{
					edit.ReadOnly = false;
					_toolTips.SetToolTip (edit, ResHelper.GetString("Info.PropertyValueEnabledTooltip", rule.Property.ToString()));
				}
				else
				{
					edit.ReadOnly = true;
					_toolTips.SetToolTip (edit, ResHelper.GetString("Info.PropertyValueDisabledTooltip", rule.Property.ToString()));
				}

				// Each row starts the label height plus 8 below the last; with 13-pixel labels the
				// rows start at 4, 25 and 46.
				top += label.Height + 2 * margin;

				this._bottomPanel.Controls.Add(label);
				this._bottomPanel.Controls.Add(edit);
			}

			// Every label here came from the loop above, because the no-properties case returned
			// earlier, so each Tag is a TextBox. With a widest label of 80, the box moves to 4 +
			// 80 + 4 = 88 and gets width 550 - 88 - 8 = 454 on a 550-pixel panel, then stretches
			// with the panel.
			foreach (Control c in _bottomPanel.Controls)
			{
				if (c is Label)
				{
					((Label)c).AutoSize = false;
                    c.Width = labelMaxWidth;
					TextBox edit = (TextBox)c.Tag;
					edit.Left = c.Right + margin;
					edit.Width = _bottomPanel.Width - edit.Left - 2*margin;
					edit.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
				}
			}

		}
		#endregion

		private Label CreateInfoLabel(string text)
		{
			Label label = new Label();
			label.Text = text;
			label.Dock = DockStyle.Fill;
			label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			return label;
		}

		/// <summary>
		/// The clicked button's Tag supplies the action rule; any exception from executing it is
		/// shown in an error dialog and not passed on out of the click handler.
		/// </summary>
		private void ActionRuleButtonClick(object sender, EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				Button b = (Button)sender;
				ActionRule rule = (ActionRule)b.Tag;
				_policy.ExecuteAction(rule.Action);
			}
			catch(Exception ex)
			{
				DesignHelper.ShowError(ex);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Finds the rule from the Tag of the button or text box that opened the menu; any other
		/// source leaves the single item disabled.
		/// </summary>
		private void _ruleMenu_Popup(object sender, EventArgs e)
		{
			_contextMenuRule = null;
			
			if (_ruleMenu.SourceControl is TextBox)
			{
				TextBox edit = (TextBox)_ruleMenu.SourceControl;
				_contextMenuRule = (QuabeTro.Constable.Model.RuleBase)edit.Tag;
			}
			else if (_ruleMenu.SourceControl is Button)
			{
				Button edit = (Button)_ruleMenu.SourceControl;
				_contextMenuRule = (QuabeTro.Constable.Model.RuleBase)edit.Tag;
			}

			if (_contextMenuRule != null)
			{
				_enableRule.Text = _contextMenuRule.IsEnabled ? "&Disable" : "&Enable";
				_enableRule.Enabled = true;
			}
			else
			{
				_enableRule.Text = "(no action available)";
				_enableRule.Enabled = false;
			}
		}

		private void _enableRule_Click(object sender, EventArgs e)
		{
			try
			{
				if (_contextMenuRule == null)
					return;
				// Flipping the flag does not redraw anything by itself; the panels are rebuilt
				// only after the refresh flag is set, which the AuthorizationContextChanged
				// handler below does.
				_contextMenuRule.IsEnabled = ! _contextMenuRule.IsEnabled;
				this._policy.RaiseAuthorizationContextChangedEvent ();
			}
			catch (Exception ex)
			{
				DesignHelper.ShowError(ex);
			}
			finally
			{
				// Cleared in every case, so a later menu click cannot act on a rule from an
				// earlier popup.
				_contextMenuRule = null;
			}
		}

		private void _policy_AuthorizationContextChanged(object sender, EventArgs e)
		{
			_refreshNeeded = true;
		}

		private void _policy_InstanceChanged(object sender, QuabeTro.ComponentModel.ChangeEventArgs e)
		{
			_refreshNeeded = true;
		}

		private void _commandManager_RefreshCommandState(object sender, System.EventArgs e)
		{
			if(_refreshNeeded)
				Refresh();
		}
	}

	#endregion
}
