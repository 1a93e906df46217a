/*
 * Shows one borderless, topmost splash window that is shared through a static instance. Start
 * creates the form on first use and shows it. ScheduleStop arms a Windows Forms timer whose first
 * tick disposes both the timer and the splash. OnLoad fills in the product text and logo and
 * forces a paint before it returns.
 */
namespace QuabeTro.Constable.Design.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using QuabeTro.Windows.Forms;

	internal class SplashForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label _product;
		private System.Windows.Forms.PictureBox _logo;
		private System.Windows.Forms.Panel _mainPanel;
		private System.Windows.Forms.Label _version;

		// -------------------------------------------------------------------------		
		// Static field to hold the splash screen singleton.
		private static SplashForm _instance = null;
		private System.ComponentModel.Container components = null;

		// -------------------------------------------------------------------------		
		// Force parameter less constructor to private.
		private SplashForm() 
		{
			InitializeComponent();
		}

		// -------------------------------------------------------------------------		
		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this._product = new System.Windows.Forms.Label();
			this._logo = new System.Windows.Forms.PictureBox();
			this._mainPanel = new System.Windows.Forms.Panel();
			this._version = new System.Windows.Forms.Label();
			this._mainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _product
			// 
			this._product.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this._product.Location = new System.Drawing.Point(104, 27);
			this._product.Name = "_product";
			this._product.Size = new System.Drawing.Size(392, 85);
			this._product.TabIndex = 1;
			this._product.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _logo
			// 
			this._logo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this._logo.ForeColor = System.Drawing.Color.Navy;
			this._logo.Location = new System.Drawing.Point(16, 32);
			this._logo.Name = "_logo";
			this._logo.Size = new System.Drawing.Size(64, 64);
			this._logo.TabIndex = 0;
			this._logo.TabStop = false;
			// 
			// _mainPanel
			// 
			this._mainPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._mainPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this._version,
																					  this._product,
																					  this._logo});
			this._mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._mainPanel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this._mainPanel.Location = new System.Drawing.Point(0, 0);
			this._mainPanel.Name = "_mainPanel";
			this._mainPanel.Size = new System.Drawing.Size(520, 168);
			this._mainPanel.TabIndex = 0;
			// 
			// _version
			// 
			this._version.Location = new System.Drawing.Point(104, 128);
			this._version.Name = "_version";
			this._version.Size = new System.Drawing.Size(392, 23);
			this._version.TabIndex = 2;
			// 
			// SplashForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.BackColor = System.Drawing.SystemColors.Info;
			this.ClientSize = new System.Drawing.Size(520, 168);
			this.ControlBox = false;
			this.Controls.Add(this._mainPanel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.ForeColor = System.Drawing.SystemColors.InfoText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SplashForm";
			this.TopMost = true;
			this._mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		// -------------------------------------------------------------------------		
		public static void Start()
		{
			SplashForm.Instance.Show();
		}
		// -------------------------------------------------------------------------		
		public static void ScheduleStop(int milliseconds)
		{
			// The Windows Forms timer rejects an interval of zero or less, so such values are
			// raised to 1 ms, which closes the splash on the next tick.
			if(milliseconds < 1)
				milliseconds = 1;

			// Each call makes its own timer, and StopTimerTick disposes it on its first tick, so
			// it fires only once.
			Timer closeTimer = new Timer();
			closeTimer.Interval = milliseconds;
			closeTimer.Tick += new EventHandler(StopTimerTick);

			closeTimer.Start();
		}

		// -------------------------------------------------------------------------		
		private static void StopTimerTick(object sender, EventArgs e)
		{
			((Timer)sender).Dispose();
			SplashForm.Instance.Dispose();
		}

		// -------------------------------------------------------------------------		
		// Create the singleton instance of this class on first use.
		private static SplashForm Instance
		{
			get
			{
				if(_instance == null)
				{
					// Create a new splash instance and set its painting style.
					_instance = new SplashForm();
					// Double buffering, with all painting done in WM_PAINT, cuts flicker while the
					// splash is drawn.
					_instance.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
				}
				return _instance;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			try
			{
				_product.Text = "Constable Authorization Engine™ Design Environment";


				_version.Text = "v2.0.198.0";

				_logo.Image = DesignHelper.GetPrivateResourceImage("caze_64x64_icon.png");

				// Showing the form and pumping messages here makes the window and each child
				// control paint right away, even if the caller then blocks the message loop with
				// startup work.
				Show();
				Application.DoEvents();

				// refresh all child controls
				foreach(Control c in _mainPanel.Controls)
				{
					c.Refresh();
					Application.DoEvents();
				}

			}
			catch(Exception loadEx)
			{
				// A failure while loading the text or image is only traced, so the splash still
				// loads and startup goes on.
				TraceHelper.TraceError(loadEx.ToString());
				
			}	

			base.OnLoad (e);
		}
	}

}
