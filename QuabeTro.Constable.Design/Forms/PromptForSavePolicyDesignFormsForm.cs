/*
 * Shows a modal prompt that lists changed policy design forms, lets the user pick which ones to
 * save, and reports that pick back. The constructor stores the caller's list, and OnLoad adds one
 * FormListAdapter per form and preselects it. The context menu rewrites the selection by passing
 * one of three per-index delegates to DoSelection, and GetPolicyDesignFormsToSave maps the
 * selected adapters back to forms. The Yes, No and Cancel buttons close the dialog with the
 * matching DialogResult, so the caller reads that result and then calls
 * GetPolicyDesignFormsToSave.
 */
namespace QuabeTro.Constable.Design.Forms
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using QuabeTro.Constable.Design;
	using QuabeTro.Windows.Forms;

	internal class PromptForSavePolicyDesignFormsForm : Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button _buttonYes;
		private System.Windows.Forms.Button _buttonNo;
		private System.Windows.Forms.Button _buttonCancel;
		private System.Windows.Forms.ListBox _formsList;
		private System.Windows.Forms.ContextMenu _formListMenu;
		private System.Windows.Forms.MenuItem _menuSelectAll;
		private System.Windows.Forms.MenuItem _menuUnselectAll;
		private System.Windows.Forms.MenuItem _menuInvertSelection;

		private ControlLayoutRestorer _layout;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Holds the caller's list object itself, and its items are only read in OnLoad, so entries
		/// added before the dialog loads still appear.
		/// </summary>
		ArrayList _changedPolicyDesignForms;

		// -------------------------------------------------------------------------		
		public PromptForSavePolicyDesignFormsForm(ArrayList changedPolicyDesignForms)
		{
			InitializeComponent();

			// A null list is rejected here, before the field is set.
			ValidationHelper.ValidateNotNullArgument(changedPolicyDesignForms, "changedPolicyDesignForms");
			_changedPolicyDesignForms = changedPolicyDesignForms;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null) 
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PromptForSavePolicyDesignFormsForm));
			this.label1 = new System.Windows.Forms.Label();
			this._formsList = new System.Windows.Forms.ListBox();
			this._formListMenu = new System.Windows.Forms.ContextMenu();
			this._menuSelectAll = new System.Windows.Forms.MenuItem();
			this._menuUnselectAll = new System.Windows.Forms.MenuItem();
			this._menuInvertSelection = new System.Windows.Forms.MenuItem();
			this._buttonYes = new System.Windows.Forms.Button();
			this._buttonNo = new System.Windows.Forms.Button();
			this._buttonCancel = new System.Windows.Forms.Button();
			this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
			((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(320, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Save changes to the following modified policy documents?";
			// 
			// _formsList
			// 
			this._formsList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this._formsList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._formsList.ContextMenu = this._formListMenu;
			this._formsList.IntegralHeight = false;
			this._formsList.Location = new System.Drawing.Point(16, 32);
			this._formsList.Name = "_formsList";
			this._formsList.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this._formsList.Size = new System.Drawing.Size(454, 216);
			this._formsList.TabIndex = 1;
			// 
			// _formListMenu
			// 
			this._formListMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this._menuSelectAll,
																						  this._menuUnselectAll,
																						  this._menuInvertSelection});
			this._formListMenu.Popup += new System.EventHandler(this._formListMenu_Popup);
			// 
			// _menuSelectAll
			// 
			this._menuSelectAll.Index = 0;
			this._menuSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this._menuSelectAll.Text = "&Select All";
			this._menuSelectAll.Click += new System.EventHandler(this._menuSelectAll_Click);
			// 
			// _menuUnselectAll
			// 
			this._menuUnselectAll.Index = 1;
			this._menuUnselectAll.Text = "&Unselect All";
			this._menuUnselectAll.Click += new System.EventHandler(this._menuUnselectAll_Click);
			// 
			// _menuInvertSelection
			// 
			this._menuInvertSelection.Index = 2;
			this._menuInvertSelection.Text = "&Invert Selection";
			this._menuInvertSelection.Click += new System.EventHandler(this._menuInvertSelection_Click);
			// 
			// _buttonYes
			// 
			this._buttonYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this._buttonYes.Location = new System.Drawing.Point(219, 264);
			this._buttonYes.Name = "_buttonYes";
			this._buttonYes.TabIndex = 2;
			this._buttonYes.Text = "&Yes";
			// 
			// _buttonNo
			// 
			this._buttonNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this._buttonNo.Location = new System.Drawing.Point(307, 264);
			this._buttonNo.Name = "_buttonNo";
			this._buttonNo.TabIndex = 3;
			this._buttonNo.Text = "&No";
			// 
			// _buttonCancel
			// 
			this._buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonCancel.Location = new System.Drawing.Point(395, 264);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.TabIndex = 4;
			this._buttonCancel.Text = "Cancel";
			// 
			// PromptForSavePolicyDesignFormsForm
			// 
			this.AcceptButton = this._buttonYes;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this._buttonCancel;
			this.ClientSize = new System.Drawing.Size(484, 297);
			this.Controls.Add(this._buttonCancel);
			this.Controls.Add(this._buttonNo);
			this.Controls.Add(this._buttonYes);
			this.Controls.Add(this._formsList);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(328, 168);
			this.Name = "PromptForSavePolicyDesignFormsForm";
			this._layout.SetRestoreLayout(this, true);
			this.ShowInTaskbar = false;
			this.Text = "PromptForSavePolicyDocumentsForm";
			((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		// -------------------------------------------------------------------------
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.Text = DesignHelper.DesignerWindowCaption;
			// Every entry must be a PolicyDesignForm, or the foreach cast throws. Items.Add
			// returns the new index, which SetSelected uses to preselect the item, so by default
			// every changed document is marked for saving.
			foreach(PolicyDesignForm form in _changedPolicyDesignForms)
				_formsList.SetSelected( _formsList.Items.Add( new FormListAdapter(form) ), true);

		}

		// -------------------------------------------------------------------------		
		private void _formListMenu_Popup(object sender, EventArgs e)
		{
			// Refreshes the state of the menu items based on the form list contents.
			try
			{
				int selectedItems = _formsList.SelectedItems.Count;
				int totalItems = _formsList.Items.Count;
				int unselectedItems = totalItems - selectedItems;
			
				// Example: with 3 items and 1 selected, 2 are unselected, so Select All and
				// Unselect All are both enabled.
				_menuSelectAll.Enabled = (unselectedItems > 0);
				_menuUnselectAll.Enabled = (selectedItems > 0);
				// When totalItems is above zero, unselectedItems equal to totalItems means
				// selectedItems is zero, so both equalities can't hold together. Invert Selection
				// is therefore enabled whenever the list has any items.
				_menuInvertSelection.Enabled = (totalItems > 0 && !(selectedItems == totalItems && unselectedItems == totalItems));
			}
			catch(Exception ex)
			{
				// The error is shown rather than rethrown, so a failure here does not escape the
				// popup handler.
				DesignHelper.ShowError(ex);
			}
		}

		// -------------------------------------------------------------------------
		
		/// <summary>
		/// Selection delegate definition.
		/// </summary>
		private delegate void SelectionDelegate(int index);

		// -------------------------------------------------------------------------
		private void _menuSelectAll_Click(object sender, EventArgs e)
		{
			DoSelection(new SelectionDelegate(SelectAllDelegate));
		}

		// -------------------------------------------------------------------------
		private void _menuUnselectAll_Click(object sender, EventArgs e)
		{
			DoSelection(new SelectionDelegate(UnselectAllDelegate));
		}

		// -------------------------------------------------------------------------
		private void _menuInvertSelection_Click(object sender, EventArgs e)
		{
			DoSelection(new SelectionDelegate(InvertSelectionDelegate));
		}

		// -------------------------------------------------------------------------
		private void DoSelection(SelectionDelegate del)
		{
			try
			{
				// Visits every index from 0 up to the item count, so an empty list calls the
				// delegate zero times. An exception stops the walk partway and is shown to the
				// user.
				for(int i=0; i<_formsList.Items.Count; i++)
					del(i);
			}
			catch(Exception ex)
			{
				DesignHelper.ShowError(ex);
			}
		}

		// -------------------------------------------------------------------------
		private void SelectAllDelegate(int index)
		{
			_formsList.SetSelected(index, true);
		}

		// -------------------------------------------------------------------------
		private void UnselectAllDelegate(int index)
		{
			_formsList.SetSelected(index, false);
		}

		// -------------------------------------------------------------------------
		private void InvertSelectionDelegate(int index)
		{
			// Reads each item's current state and flips it, so 2 of 3 selected becomes 1 of 3.
			_formsList.SetSelected(index, !_formsList.GetSelected(index));
		}

		// -------------------------------------------------------------------------
		
		/// <summary>
		/// Private helper class for displaying a policy design form in the list.
		/// Defines the "item" for the list, returning the document caption, and maintaining
		/// the reference to the Form object.
		/// </summary>
		private class FormListAdapter
		{
			private PolicyDesignForm _form = null;
			
			// ---------------------------------------------------------------------
			public FormListAdapter(PolicyDesignForm form)
			{
				_form = form;
			}

			// ---------------------------------------------------------------------
			public override string ToString()
			{
				// ListBox draws each item from its ToString, so this caption is the text the user
				// sees for each form.
				return _form.PolicyDocumentCaption;
			}

			// ---------------------------------------------------------------------
			public PolicyDesignForm PolicyDesignForm
			{
				get { return _form; }
			}

		}

		// -------------------------------------------------------------------------
		public ArrayList GetPolicyDesignFormsToSave()
		{
			// map back to the ArrayList and return...
			ArrayList forms = new ArrayList();

			// Yields the selected forms in list order. An empty list comes back when none are
			// selected, and each call builds a new list.
			foreach(FormListAdapter item in _formsList.SelectedItems)
				forms.Add(item.PolicyDesignForm);
				
			return forms;
		}
	}

}
