using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuabeTro.Constable.Design.Forms
{
	/// <summary>
	/// Shows the About box.
	/// </summary>
	internal class AboutForm : Form
	{
		private System.Windows.Forms.Panel _mainPanel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.PictureBox _logo;
		private System.Windows.Forms.Label _version;
		private System.Windows.Forms.Label _copyright;
		private System.Windows.Forms.Button _buttonClose;
		private System.Windows.Forms.LinkLabel _showLoadedAssemblies;
		private QuabeTro.Design.Controls.AutoLinkLabel _credits;
		/// <summary>
		/// Size of the form at load time, taken before the assemblies list can enlarge it.
		/// </summary>
		private System.Drawing.Size _initialSize;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		/// <summary>
		/// Inicializes a new instance of the <see cref="AboutForm "/> class.
		/// </summary>
		internal AboutForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
			this._mainPanel = new System.Windows.Forms.Panel();
			this._credits = new QuabeTro.Design.Controls.AutoLinkLabel();
			this._showLoadedAssemblies = new System.Windows.Forms.LinkLabel();
			this._copyright = new System.Windows.Forms.Label();
			this._version = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this._logo = new System.Windows.Forms.PictureBox();
			this._buttonClose = new System.Windows.Forms.Button();
			this._mainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _mainPanel
			// 
			this._mainPanel.Controls.Add(this._credits);
			this._mainPanel.Controls.Add(this._showLoadedAssemblies);
			this._mainPanel.Controls.Add(this._copyright);
			this._mainPanel.Controls.Add(this._version);
			this._mainPanel.Controls.Add(this.label3);
			this._mainPanel.Controls.Add(this.label2);
			this._mainPanel.Controls.Add(this._logo);
			this._mainPanel.Controls.Add(this._buttonClose);
			this._mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._mainPanel.Location = new System.Drawing.Point(0, 0);
			this._mainPanel.Name = "_mainPanel";
			this._mainPanel.Size = new System.Drawing.Size(482, 231);
			this._mainPanel.TabIndex = 0;
			// 
			// _credits
			// 
			this._credits.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._credits.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this._credits.Location = new System.Drawing.Point(16, 88);
			this._credits.Name = "_credits";
			this._credits.Size = new System.Drawing.Size(456, 96);
			this._credits.TabIndex = 13;
			this._credits.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._credits_LinkClicked);
			// 
			// _showLoadedAssemblies
			// 
			this._showLoadedAssemblies.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._showLoadedAssemblies.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._showLoadedAssemblies.LinkArea = new System.Windows.Forms.LinkArea(0, 22);
			this._showLoadedAssemblies.Location = new System.Drawing.Point(16, 192);
			this._showLoadedAssemblies.Name = "_showLoadedAssemblies";
			this._showLoadedAssemblies.Size = new System.Drawing.Size(136, 23);
			this._showLoadedAssemblies.TabIndex = 12;
			this._showLoadedAssemblies.TabStop = true;
			this._showLoadedAssemblies.Text = "Show loaded assemblies";
			this._showLoadedAssemblies.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._showLoadedAssemblies.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._showLoadedAssemblies_LinkClicked);
			// 
			// _copyright
			// 
			this._copyright.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._copyright.Location = new System.Drawing.Point(168, 48);
			this._copyright.Name = "_copyright";
			this._copyright.Size = new System.Drawing.Size(298, 23);
			this._copyright.TabIndex = 6;
			this._copyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _version
			// 
			this._version.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._version.Location = new System.Drawing.Point(168, 24);
			this._version.Name = "_version";
			this._version.Size = new System.Drawing.Size(298, 23);
			this._version.TabIndex = 5;
			this._version.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label3.Location = new System.Drawing.Point(88, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 23);
			this.label3.TabIndex = 3;
			this.label3.Text = "Copyright:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label2.Location = new System.Drawing.Point(88, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Version:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _logo
			// 
			this._logo.Location = new System.Drawing.Point(16, 16);
			this._logo.Name = "_logo";
			this._logo.Size = new System.Drawing.Size(64, 64);
			this._logo.TabIndex = 0;
			this._logo.TabStop = false;
			// 
			// _buttonClose
			// 
			this._buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._buttonClose.Location = new System.Drawing.Point(392, 192);
			this._buttonClose.Name = "_buttonClose";
			this._buttonClose.TabIndex = 1;
			this._buttonClose.Text = "Close";
			// 
			// AboutForm
			// 
			this.AcceptButton = this._buttonClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this._buttonClose;
			this.ClientSize = new System.Drawing.Size(482, 231);
			this.Controls.Add(this._mainPanel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(456, 224);
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.TopMost = true;
			this._mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// OnLoad event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnLoad(System.EventArgs e)
		{
			// Any failure while setting texts or fetching the logo is only traced, so the dialog
			// still opens, possibly with blank fields or no image.
			try
			{
				_initialSize = this.Size;

				this.Text = "QuabeTro Constable Authorization Engine™ Design Environment";
                _version.Text = "2.0.198.0";
				_copyright.Text = "©2003-2006 QuabeTro, s.r.o. All Rights Reserved.";
				_credits.Text = @"Images used by this software courtesy of <a href=""http://icons.example/silk/"">Icon Artist</a>.\n\nSpecial thanks to <a href=""mailto:friend.one@mail.example"">Friend One</a>, <a href=""mailto:friend.two@mail.example"">Friend Two</a>, <a href=""http://friend-three.example"">Friend Three</a> and <a href=""mailto:friend.four@mail.example"">Friend Four</a>.\n\nEven more special thanks to my wife <a href=""mailto:spouse@mail.example"">Jane Doe</a> and my children Alex, Sam and Max.";

				_logo.Image = DesignHelper.GetPrivateResourceImage("caze_64x64_icon.png");
			}
			catch (System.Exception err)
			{
				TraceHelper.TraceError(err.ToString());
			}

			// The base call comes last, so Load event handlers see the filled-in texts.
			base.OnLoad (e);
		}

		private void _showLoadedAssemblies_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The link is disabled before anything else and never re-enabled, so only one list can
			// be added, even if this attempt fails.
			_showLoadedAssemblies.Enabled = false;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				
				// Close and this link are bottom-anchored and move down by the added height, while
				// the top-anchored credits stay put, so the gap between them grows.
				this.Height = this.Height * 2;

				Controls.LoadedAssembliesControl list = new Controls.LoadedAssembliesControl();
				list.Location = new Point(_showLoadedAssemblies.Left, _credits.Bottom + 8);
				// Credits end at 88 + 96 = 184, so the list's height is Close's new top minus 184
				// minus 16. Its width runs from 16 to Close's right edge, which is 392 + 75 at the
				// default button width.
				list.Size = new Size(_buttonClose.Right - _showLoadedAssemblies.Left, _buttonClose.Top - _credits.Bottom - 2 * 8);
				list.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
				_mainPanel.Controls.Add(list);

				list.Refresh();

				// The expanded size becomes the minimum before resizing is allowed, so the user
				// can enlarge the window but not shrink it below the expanded layout.
				this.MinimumSize = this.Size;
				this.FormBorderStyle = FormBorderStyle.Sizable;

				Screen screen = Screen.FromControl(this);
				if (screen != null)
				{
					// If the doubled window spills out of the working area, it is moved up so that
					// its bottom meets the area's height, clamped at 0 for windows taller than
					// that.
					if (!screen.WorkingArea.Contains(this.Bounds) && this.Top > 0)
						this.Top = Math.Max(0, screen.WorkingArea.Height - this.Height);
				}
			}
			catch(Exception err)
			{
				DesignHelper.ShowError(err);
			}
			finally
			{
				// The wait cursor is reset whether or not the expansion succeeded.
				Cursor.Current = Cursors.Default;
			}
		}

		private void _credits_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The link data is cast to string, so a link carrying a non-string value throws here.
			DesignHelper.ShowUrl((string)e.Link.LinkData);
		}
	}
}
