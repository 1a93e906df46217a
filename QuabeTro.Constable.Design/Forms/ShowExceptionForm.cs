/*
 * Shows an error message with a link that opens the full exception in a modal
 * ExceptionDetailsForm. The constructor fills the label and keeps the exception, OnLoad sets the
 * caption and the link icon, and the link handler passes the kept exception on.
 */
namespace QuabeTro.Constable.Design.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using QuabeTro.Windows.Forms;

	/// <summary>
	/// Displays an error message with a link to the exception details.
	/// </summary>
	public sealed class ShowExceptionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button _buttonOk;

		private QuabeTro.Windows.Forms.CommandManagement.Command _cmdOk;
		private QuabeTro.Windows.Forms.CommandManagement.Command _cmdFallback;
		private QuabeTro.Windows.Forms.CommandManagement.Command _cmdCancel;
		private QuabeTro.Windows.Forms.CommandManagement.Command _cmdBrowse;
		private System.Windows.Forms.ToolTip _tooltip;
		private System.Windows.Forms.LinkLabel _showLoaderException;

		private Exception _ex;
		private System.Windows.Forms.Label _messageText;
		private ControlLayoutRestorer _layout;
		private System.ComponentModel.IContainer components;

		public ShowExceptionForm(string message, Exception ex)
		{
			InitializeComponent();

			// These checks run after InitializeComponent, and a null message or exception is
			// rejected before either one is stored.
			ValidationHelper.ValidateNotNullArgument(message, "message");
			ValidationHelper.ValidateNotNullArgument(ex, "ex");

			_messageText.Text = message;
			_ex = ex;

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._messageText = new System.Windows.Forms.Label();
			this._buttonOk = new System.Windows.Forms.Button();
			this._cmdBrowse = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdOk = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdFallback = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdCancel = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._tooltip = new System.Windows.Forms.ToolTip(this.components);
			this._showLoaderException = new System.Windows.Forms.LinkLabel();
			this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
			((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
			this.SuspendLayout();
			// 
			// _messageText
			// 
			this._messageText.Location = new System.Drawing.Point(16, 16);
			this._messageText.Name = "_messageText";
			this._messageText.Size = new System.Drawing.Size(544, 72);
			this._messageText.TabIndex = 10;
			// 
			// _buttonOk
			// 
			this._buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._buttonOk.Location = new System.Drawing.Point(488, 96);
			this._buttonOk.Name = "_buttonOk";
			this._buttonOk.Size = new System.Drawing.Size(72, 23);
			this._buttonOk.TabIndex = 4;
			this._buttonOk.Text = "Close";
			this._tooltip.SetToolTip(this._buttonOk, "Opens the specified assembly file and loads the required type.");
			// 
			// _cmdBrowse
			// 
			this._cmdBrowse.Name = "_cmdBrowse";
			this._cmdBrowse.SharedImageKey = null;
			// 
			// _cmdOk
			// 
			this._cmdOk.Name = "_cmdOk";
			this._cmdOk.SharedImageKey = null;
			// 
			// _cmdFallback
			// 
			this._cmdFallback.Name = "_cmdFallback";
			this._cmdFallback.SharedImageKey = null;
			// 
			// _cmdCancel
			// 
			this._cmdCancel.Name = "_cmdCancel";
			this._cmdCancel.SharedImageKey = null;
			// 
			// _showLoaderException
			// 
			this._showLoaderException.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._showLoaderException.LinkArea = new System.Windows.Forms.LinkArea(0, 22);
			this._showLoaderException.Location = new System.Drawing.Point(16, 96);
			this._showLoaderException.Name = "_showLoaderException";
			this._showLoaderException.Size = new System.Drawing.Size(136, 23);
			this._showLoaderException.TabIndex = 11;
			this._showLoaderException.TabStop = true;
			this._showLoaderException.Text = "Show exception details";
			this._showLoaderException.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this._showLoaderException.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._showLoaderException_LinkClicked);
			// 
			// ShowExceptionForm
			// 
			this.AcceptButton = this._buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this._buttonOk;
			this.ClientSize = new System.Drawing.Size(578, 135);
			this.Controls.Add(this._showLoaderException);
			this.Controls.Add(this._buttonOk);
			this.Controls.Add(this._messageText);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ShowExceptionForm";
			this._layout.SetRestoreLayout(this, true);
			this.ShowInTaskbar = false;
			this.Text = "Exception";
			((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			this.Text = DesignHelper.DesignerWindowCaption;
			_showLoaderException.Image = DesignHelper.GetSmallResourceImage("exclamation.bmp");

		}

		private void _showLoaderException_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The details form is modal, with this form as its owner, and the using block disposes
			// it once the user closes it.
			using(ExceptionDetailsForm form = new ExceptionDetailsForm(_ex))
				form.ShowDialog(this);
		}
	}
}
