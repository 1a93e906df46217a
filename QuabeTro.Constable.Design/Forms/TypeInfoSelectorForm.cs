/*
 * Lets the user pick one of a supplied array of TypeInfo entries from a drop-down list and shows
 * the chosen entry's Type in a property grid. The array is bound when the form loads; each
 * selection change refreshes the grid, and an application idle handler enables OK only while an
 * entry is selected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using QuabeTro.Constable.Design;
using QuabeTro.Design;
using QuabeTro.Windows.Forms;

namespace QuabeTro.Constable.Design.Forms
{
	public class TypeInfoSelectorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label			label1;
		private System.Windows.Forms.ComboBox		_typeInfos;
		private System.Windows.Forms.PictureBox		_typeImage;
		private System.Windows.Forms.Button			_ok;
		private System.Windows.Forms.Button			_cancel;
		private System.Windows.Forms.PropertyGrid	_props;
		
		private QuabeTro.Windows.Forms.ControlLayoutRestorer _layout;
		private System.ComponentModel.IContainer	components;
		
		private QuabeTro.Design.TypeInfo[]			_availableTypeInfos;
		
		public TypeInfoSelectorForm(QuabeTro.Design.TypeInfo[] availableTypeInfos)
		{
			InitializeComponent();
			ValidationHelper.ValidateNotNullArgument(availableTypeInfos, "availableTypeInfos");
			_availableTypeInfos = availableTypeInfos;
			// Application.Idle is static, so Dispose must remove this handler or the form stays
			// referenced and keeps being called.
			System.Windows.Forms.Application.Idle += new EventHandler(OnInputIdle);
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				System.Windows.Forms.Application.Idle -= new EventHandler(OnInputIdle);
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this._typeInfos = new System.Windows.Forms.ComboBox();
			this._typeImage = new System.Windows.Forms.PictureBox();
			this._ok = new System.Windows.Forms.Button();
			this._cancel = new System.Windows.Forms.Button();
			this._props = new System.Windows.Forms.PropertyGrid();
			this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
			((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			this.label1.Text = "&Available types:";
			// 
			// _typeInfos
			// 
			this._typeInfos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._typeInfos.Location = new System.Drawing.Point(16, 32);
			this._typeInfos.Name = "_typeInfos";
			this._typeInfos.Size = new System.Drawing.Size(480, 21);
			this._typeInfos.TabIndex = 1;
			this._typeInfos.SelectedIndexChanged += new System.EventHandler(this._typeInfos_SelectedIndexChanged);
			// 
			// _typeImage
			// 
			this._typeImage.Location = new System.Drawing.Point(16, 64);
			this._typeImage.Name = "_typeImage";
			this._typeImage.Size = new System.Drawing.Size(18, 18);
			this._typeImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this._typeImage.TabIndex = 2;
			this._typeImage.TabStop = false;
			// 
			// _ok
			// 
			this._ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._ok.Location = new System.Drawing.Point(336, 304);
			this._ok.Name = "_ok";
			this._ok.Size = new System.Drawing.Size(72, 23);
			this._ok.TabIndex = 3;
			this._ok.Text = "OK";
			// 
			// _cancel
			// 
			this._cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancel.Location = new System.Drawing.Point(424, 304);
			this._cancel.Name = "_cancel";
			this._cancel.Size = new System.Drawing.Size(72, 23);
			this._cancel.TabIndex = 4;
			this._cancel.Text = "Cancel";
			// 
			// _props
			// 
			this._props.CommandsVisibleIfAvailable = true;
			this._props.HelpVisible = false;
			this._props.LargeButtons = false;
			this._props.LineColor = System.Drawing.SystemColors.ScrollBar;
			this._props.Location = new System.Drawing.Point(16, 64);
			this._props.Name = "_props";
			this._props.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this._props.Size = new System.Drawing.Size(480, 224);
			this._props.TabIndex = 2;
			this._props.Text = "PropertyGrid";
			this._props.ToolbarVisible = false;
			this._props.ViewBackColor = System.Drawing.SystemColors.Window;
			this._props.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// TypeInfoSelectorForm
			// 
			this.AcceptButton = this._ok;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this._cancel;
			this.ClientSize = new System.Drawing.Size(514, 343);
			this.Controls.Add(this._props);
			this.Controls.Add(this._cancel);
			this.Controls.Add(this._ok);
			this.Controls.Add(this._typeImage);
			this.Controls.Add(this._typeInfos);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TypeInfoSelectorForm";
			this._layout.SetRestoreLayout(this, true);
			this.ShowInTaskbar = false;
			this.Text = "Select Type";
			((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
			this.ResumeLayout(false);

		}

		public QuabeTro.Design.TypeInfo SelectedTypeInfo
		{
			get	{ return (QuabeTro.Design.TypeInfo)_typeInfos.SelectedItem; }
		}		
		
		#region Event Handlers
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			// Binding happens at load; an empty array leaves the index at -1, which keeps OK
			// disabled.
			_typeInfos.DataSource = _availableTypeInfos;
			if (_typeInfos.Items.Count > 0)
			{
				_typeInfos.SelectedIndex = 0;
			}
		}

		private void OnInputIdle(object sender, EventArgs e)
		{
			try
			{
				_ok.Enabled = (_typeInfos.SelectedIndex >= 0);
			}
			catch (Exception ex)
			{
				TraceHelper.TraceError(ex.ToString());
			}
		}

		private void _typeInfos_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Failures here, such as having no selection, are traced instead of escaping into
				// the message loop.
				_props.SelectedObject = SelectedTypeInfo.Type;
			}
			catch (Exception ex)
			{
				TraceHelper.TraceError(ex.ToString());
			}
		}
		
		#endregion
	}
}
