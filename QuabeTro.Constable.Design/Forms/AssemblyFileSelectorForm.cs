/*
 * Provides a modal dialog for the case where a type needed while loading a policy cannot be
 * resolved. The caller sets Context, which fills the type and assembly labels. A CommandManager
 * routes the buttons, and its refresh handler enables Load only when a context is set and the
 * typed path names an existing file. Command exceptions are shown and marked handled. After the
 * dialog closes, the caller reads DialogResult: OK means LoadedCustomAssembly contains the type,
 * No means fall back, and Cancel means stop. ApplyToAll and AssemblyPath are also read afterwards.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using QuabeTro.Windows.Forms;
using QuabeTro.Windows.Forms.CommandManagement;
using IOPath = System.IO.Path;
using IOFile = System.IO.File;
using QuabeTro.Design;

namespace QuabeTro.Constable.Design.Forms
{
	/// <summary>
	/// Lets the user locate an assembly that cannot be loaded automatically.
	/// </summary>
	public class AssemblyFileSelectorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label _typeName;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label _assemblyName;
		private System.Windows.Forms.TextBox _assemblyPath;
		private System.Windows.Forms.Button _buttonBrowse;
		private System.Windows.Forms.Button _buttonOk;
		private System.Windows.Forms.Button _buttonFallback;
		private System.Windows.Forms.Button _buttonCancel;
		private QuabeTro.Windows.Forms.CommandManagement.CommandManager _commandManager;
		private QuabeTro.Windows.Forms.CommandManagement.Command _cmdOk;
		private QuabeTro.Windows.Forms.CommandManagement.Command _cmdFallback;
		private QuabeTro.Windows.Forms.CommandManagement.Command _cmdCancel;
		private QuabeTro.Windows.Forms.CommandManagement.Command _cmdBrowse;
		private System.Windows.Forms.ToolTip _tooltip;
		private System.Windows.Forms.CheckBox _applyToAll;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.LinkLabel _showLoaderException;
		private QuabeTro.Windows.Forms.ControlLayoutRestorer _layout;
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Set by the Load command and cleared by Fallback and Cancel. If the type lookup fails
		/// after the assembly has loaded, the assembly stays stored here while the dialog remains
		/// open.
		/// </summary>
		private System.Reflection.Assembly _loadedCustomAssembly;
		/// <summary>
		/// May be null; no command then acts on a type except Cancel.
		/// </summary>
		private IPolicyLoaderContext _context;

		/// <summary>
		/// Initializes a new instance of the <see cref="AssemblyFileSelectorForm"/> class.
		/// </summary>
		public AssemblyFileSelectorForm()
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
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this._typeName = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this._assemblyName = new System.Windows.Forms.Label();
			this._assemblyPath = new System.Windows.Forms.TextBox();
			this._buttonBrowse = new System.Windows.Forms.Button();
			this._buttonOk = new System.Windows.Forms.Button();
			this._buttonFallback = new System.Windows.Forms.Button();
			this._buttonCancel = new System.Windows.Forms.Button();
			this._commandManager = new QuabeTro.Windows.Forms.CommandManagement.CommandManager();
			this._cmdBrowse = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdOk = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdFallback = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdCancel = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._tooltip = new System.Windows.Forms.ToolTip(this.components);
			this._applyToAll = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this._showLoaderException = new System.Windows.Forms.LinkLabel();
			this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(544, 23);
			this.label1.TabIndex = 7;
			this.label1.Text = "Loading the policy requires the type:";
			// 
			// _typeName
			// 
			this._typeName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this._typeName.Location = new System.Drawing.Point(16, 32);
			this._typeName.Name = "_typeName";
			this._typeName.Size = new System.Drawing.Size(544, 34);
			this._typeName.TabIndex = 8;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(544, 23);
			this.label3.TabIndex = 9;
			this.label3.Text = "The type resides in the assembly:";
			// 
			// _assemblyName
			// 
			this._assemblyName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this._assemblyName.Location = new System.Drawing.Point(16, 88);
			this._assemblyName.Name = "_assemblyName";
			this._assemblyName.Size = new System.Drawing.Size(544, 34);
			this._assemblyName.TabIndex = 10;
			// 
			// _assemblyPath
			// 
			this._assemblyPath.Location = new System.Drawing.Point(16, 184);
			this._assemblyPath.Name = "_assemblyPath";
			this._assemblyPath.Size = new System.Drawing.Size(504, 21);
			this._assemblyPath.TabIndex = 1;
			this._assemblyPath.Text = "";
			// 
			// _buttonBrowse
			// 
			this._commandManager.SetCommand(this._buttonBrowse, this._cmdBrowse);
			this._buttonBrowse.Location = new System.Drawing.Point(528, 184);
			this._buttonBrowse.Name = "_buttonBrowse";
			this._buttonBrowse.Size = new System.Drawing.Size(32, 21);
			this._buttonBrowse.TabIndex = 2;
			this._buttonBrowse.Text = "&...";
			this._tooltip.SetToolTip(this._buttonBrowse, "Opens a file browser to locate the required assembly.");
			// 
			// _buttonOk
			// 
			this._commandManager.SetCommand(this._buttonOk, this._cmdOk);
			this._buttonOk.Location = new System.Drawing.Point(328, 224);
			this._buttonOk.Name = "_buttonOk";
			this._buttonOk.Size = new System.Drawing.Size(72, 23);
			this._buttonOk.TabIndex = 4;
			this._buttonOk.Text = "&Load";
			this._tooltip.SetToolTip(this._buttonOk, "Loads the specified assembly file and loads the required type.");
			// 
			// _buttonFallback
			// 
			this._commandManager.SetCommand(this._buttonFallback, this._cmdFallback);
			this._buttonFallback.Location = new System.Drawing.Point(408, 224);
			this._buttonFallback.Name = "_buttonFallback";
			this._buttonFallback.Size = new System.Drawing.Size(72, 23);
			this._buttonFallback.TabIndex = 5;
			this._buttonFallback.Text = "&Fallback";
			this._tooltip.SetToolTip(this._buttonFallback, "Doesn\'t load the assembly but continues with loading replacing the unavailable typ" +
				"es with surrogate types.");
			// 
			// _buttonCancel
			// 
			this._commandManager.SetCommand(this._buttonCancel, this._cmdCancel);
			this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonCancel.Location = new System.Drawing.Point(488, 224);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new System.Drawing.Size(72, 23);
			this._buttonCancel.TabIndex = 6;
			this._buttonCancel.Text = "Cancel";
			this._tooltip.SetToolTip(this._buttonCancel, "Cancels the policy loading process.");
			// 
			// _commandManager
			// 
			this._commandManager.Commands.AddRange(new QuabeTro.Windows.Forms.CommandManagement.Command[] {
																											  this._cmdBrowse,
																											  this._cmdOk,
																											  this._cmdFallback,
																											  this._cmdCancel});
			this._commandManager.ExecuteException += new QuabeTro.Windows.Forms.CommandManagement.ExecuteExceptionEventHandler(this._commandManager_ExecuteException);
			this._commandManager.RefreshCommandState += new System.EventHandler(this._commandManager_RefreshCommandState);
			// 
			// _cmdBrowse
			// 
			this._cmdBrowse.Name = "_cmdBrowse";
			this._cmdBrowse.SharedImageKey = null;
			this._cmdBrowse.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._cmdBrowse_Executed);
			// 
			// _cmdOk
			// 
			this._cmdOk.Name = "_cmdOk";
			this._cmdOk.SharedImageKey = null;
			this._cmdOk.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._cmdOk_Executed);
			// 
			// _cmdFallback
			// 
			this._cmdFallback.Name = "_cmdFallback";
			this._cmdFallback.SharedImageKey = null;
			this._cmdFallback.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._cmdFallback_Executed);
			// 
			// _cmdCancel
			// 
			this._cmdCancel.Name = "_cmdCancel";
			this._cmdCancel.SharedImageKey = null;
			this._cmdCancel.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._cmdCancel_Executed);
			// 
			// _applyToAll
			// 
			this._applyToAll.Checked = true;
			this._applyToAll.CheckState = System.Windows.Forms.CheckState.Checked;
			this._applyToAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._applyToAll.Location = new System.Drawing.Point(16, 224);
			this._applyToAll.Name = "_applyToAll";
			this._applyToAll.Size = new System.Drawing.Size(304, 24);
			this._applyToAll.TabIndex = 3;
			this._applyToAll.Text = "&Apply the selected action to all types of this assembly";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 168);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(544, 23);
			this.label4.TabIndex = 0;
			this.label4.Text = "Please &browse for the assembly manually or select another action below:";
			// 
			// _showLoaderException
			// 
			this._showLoaderException.LinkArea = new System.Windows.Forms.LinkArea(45, 38);
			this._showLoaderException.Location = new System.Drawing.Point(16, 136);
			this._showLoaderException.Name = "_showLoaderException";
			this._showLoaderException.Size = new System.Drawing.Size(544, 23);
			this._showLoaderException.TabIndex = 11;
			this._showLoaderException.TabStop = true;
			this._showLoaderException.Text = "The assembly cannot be loaded automatically (show the type loader exception detai" +
				"ls).";
			this._showLoaderException.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._showLoaderException_LinkClicked);
			// 
			// AssemblyFileSelectorForm
			// 
			this.AcceptButton = this._buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this._buttonCancel;
			this.ClientSize = new System.Drawing.Size(578, 255);
			this.Controls.Add(this._showLoaderException);
			this.Controls.Add(this._buttonOk);
			this.Controls.Add(this._applyToAll);
			this.Controls.Add(this._assemblyPath);
			this.Controls.Add(this._buttonCancel);
			this.Controls.Add(this._buttonFallback);
			this.Controls.Add(this._buttonBrowse);
			this.Controls.Add(this._assemblyName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this._typeName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label4);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AssemblyFileSelectorForm";
			this._layout.SetRestoreLayout(this, true);
			this.ShowInTaskbar = false;
			this.Text = "Assembly File Selector";
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Gets/Sets a reference to the policy loader context.
		/// </summary>
		public IPolicyLoaderContext Context
		{
			set 
			{
				_context = value;

				// Clearing the labels and disabling the link first ensures that setting null
				// leaves nothing from a previous context. Links[0] is the single link defined by
				// the designer's LinkArea.
				_typeName.Text = "";
				_assemblyName.Text = "";
				_showLoaderException.Links[0].Enabled = false;
				if (_context == null)
					return;

				_typeName.Text = _context.TypeName;
				_assemblyName.Text = _context.AssemblyName;
				// The link is enabled only when there is an exception, because the click handler
				// passes _context.Exception straight to the details form.
				_showLoaderException.Links[0].Enabled = (_context.Exception != null);
			}

			get { return _context; }
		}
	
		/// <summary>
		/// Gets the loaded custiom assembly.
		/// </summary>
		public System.Reflection.Assembly LoadedCustomAssembly
		{
			get { return _loadedCustomAssembly; }
		}

		/// <summary>
		/// Indicates if all types of this assembly should receive this treatment.
		/// </summary>
		public bool ApplyToAll
		{
			// Checked by default in the designer.
			get { return _applyToAll.Checked; }
		}

		/// <summary>
		/// Gets/Sets the path to the assembly.
		/// </summary>
		public string AssemblyPath
		{
			get { return _assemblyPath.Text; }
			set { _assemblyPath.Text = value; }
		}

		private void _commandManager_RefreshCommandState(object sender, System.EventArgs e)
		{
			// Re-evaluated on each refresh. File.Exists returns false rather than throwing for
			// empty or malformed paths, so Load stays disabled until the text names a real file.
			_cmdOk.Enabled = (_context != null) && IOFile.Exists(_assemblyPath.Text);
			_cmdFallback.Enabled = (_context != null);
			// Cancel stays available even without a context.
			_cmdCancel.Enabled = true;
		}

		private void _commandManager_ExecuteException(object sender, QuabeTro.Windows.Forms.CommandManagement.ExecuteExceptionEventArgs e)
		{
			try
			{
				DesignHelper.ShowError(e.Exception.Message, e.Exception, this);

				// Handled is set only after the error has been shown; if showing it throws, the
				// failure is only traced.
				e.Handled = true;
			}
			catch (System.Exception err)
			{
				TraceHelper.TraceError(err.ToString());
			}
		}

		private void _cmdOk_Executed(object sender, QuabeTro.Windows.Forms.CommandManagement.CommandEventArgs e)
		{
			try
			{
				// Uses the static QuabeTro.Design.Context, not the _context field.
				_loadedCustomAssembly = QuabeTro.Design.Context.PreloadAssembly(_assemblyPath.Text);
				// Lookup is case-insensitive and throws if the type is missing. The catch below
				// then keeps the dialog open so the user can pick another file.
				_loadedCustomAssembly.GetType(_context.TypeName, true, true);

				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception err)
			{
				DesignHelper.ShowError(err.Message, err, this);
			}
		}

		private void _cmdFallback_Executed(object sender, QuabeTro.Windows.Forms.CommandManagement.CommandEventArgs e)
		{
			try
			{
				_loadedCustomAssembly = null;

				// No, rather than Cancel, tells the caller to continue without the assembly.
				DialogResult = DialogResult.No;
				Close();
			}
			catch (Exception err)
			{
				DesignHelper.ShowError(err.Message, err, this);
			}
		}

		private void _showLoaderException_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// The details form is disposed as soon as it closes.
				using (ExceptionDetailsForm form = new ExceptionDetailsForm(_context.Exception))
				{
					form.ShowDialog (this);
				}
			}
			catch (Exception err)
			{
				DesignHelper.ShowError(err.Message, err, this);
			}
		}

		private void _cmdCancel_Executed(object sender, QuabeTro.Windows.Forms.CommandManagement.CommandEventArgs e)
		{
			try
			{
				_loadedCustomAssembly = null;

				// Also reached through the Cancel button and Escape, since the button is the
				// form's CancelButton.
				DialogResult = DialogResult.Cancel;
				Close();
			}
			catch (Exception err)
			{
				DesignHelper.ShowError(err.Message, err, this);
			}
		}

		private void _cmdBrowse_Executed(object sender, QuabeTro.Windows.Forms.CommandManagement.CommandEventArgs e)
		{
			using(OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Title = ResHelper.GetString("Info.OpenAssemblyFileTitle");
				dialog.Filter = ResHelper.GetString("Info.OpenAssemblyFileFilter");

				// The path changes only when a file is chosen, so cancelling the file dialog keeps
				// the typed text, and the next refresh re-checks that the file exists.
				if (dialog.ShowDialog(this) == DialogResult.OK)
					_assemblyPath.Text = dialog.FileName;
			}
		}
	}
}
