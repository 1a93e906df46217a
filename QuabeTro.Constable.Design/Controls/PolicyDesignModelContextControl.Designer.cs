using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuabeTro.Windows.Forms.CommandManagement;
using QuabeTro.Design;
using QuabeTro.Design.Clipboard;
using QuabeTro.Design.Controls;
using QuabeTro.Constable.Model;
using QuabeTro.Constable.Design.Cloning;
using QuabeTro.Constable.Design.Views;
using QuabeTro.Constable.Design.Forms;

namespace QuabeTro.Constable.Design.Controls
{
	public partial class PolicyDesignModelContextControl : UserControl, IPolicyDesignContextControl
	{
		private Panel _mainPanel;
		private Panel _leftPanel;
		private InstanceView _policyTree;
		private Label label3;
		private Splitter splitter1;
		private PropertyGrid _modelProps;
		private Label label1;
		private Command _editNewProperty;
		private Command _editClear;
		private Command _editNewAction;
		private Command _editPaste;
		private Command _editUndo;
		private Command _editClone;
		private Command _editNewActionRule;
		private Command _viewExpandAll;
		private Command _editRedo;
		private Command _editNewRole;
		private Command _viewCollapseAll;
		private Command _editDelete;
		private Command _editCut;
		private Command _editCopy;
		private Command _editProperties;
		private Command _editNewState;
		private ContextMenu _editMenu;
		private MenuItem _menuEditUndo;
        private MenuItem _menuEditRedo;
        private MenuItem menuItem1;
        private MenuItem _menuEditCut;
        private MenuItem _menuEditPaste;
        private Command _dummyCommand;
        private CommandManager _commandManager;
        private MenuItem _menuEditCopy;
        private MenuItem menuItem3;
        private MenuItem _menuEditDelete;
        private MenuItem _menuEditClear;
        private MenuItem menuItem6;
        private MenuItem _menuEditClone;
        private MenuItem menuItem8;
        private MenuItem _menuEditNewRole;
        private MenuItem _menuEditNewState;
        private MenuItem _menuEditNewAction;
        private MenuItem _menuEditNewProperty;
        private MenuItem _menuEditNewActionRule;
        private MenuItem _menuEditNewPropertyRule;
        private Command _editNewPropertyRule;
        private QuabeTro.Windows.Forms.ControlLayoutRestorer _layout;
        private System.ComponentModel.IContainer components;
		#region Construction and Finalization

		public PolicyDesignModelContextControl()
		{
			InitializeComponent();
			LoadPolicyViewAdapterCommands();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._mainPanel = new System.Windows.Forms.Panel();
			this._modelProps = new System.Windows.Forms.PropertyGrid();
			this.label1 = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this._leftPanel = new System.Windows.Forms.Panel();
			this._policyTree = new QuabeTro.Design.Controls.InstanceView();
			this._editMenu = new System.Windows.Forms.ContextMenu();
			this._menuEditUndo = new System.Windows.Forms.MenuItem();
			this._menuEditRedo = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this._menuEditCut = new System.Windows.Forms.MenuItem();
			this._menuEditCopy = new System.Windows.Forms.MenuItem();
			this._menuEditPaste = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this._menuEditDelete = new System.Windows.Forms.MenuItem();
			this._menuEditClear = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this._menuEditClone = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this._menuEditNewRole = new System.Windows.Forms.MenuItem();
			this._menuEditNewState = new System.Windows.Forms.MenuItem();
			this._menuEditNewAction = new System.Windows.Forms.MenuItem();
			this._menuEditNewProperty = new System.Windows.Forms.MenuItem();
			this._menuEditNewActionRule = new System.Windows.Forms.MenuItem();
			this._menuEditNewPropertyRule = new System.Windows.Forms.MenuItem();
			this.label3 = new System.Windows.Forms.Label();
			this._editNewProperty = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editClear = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editNewAction = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editPaste = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editUndo = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editClone = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editNewActionRule = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._viewExpandAll = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editRedo = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editNewRole = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._viewCollapseAll = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editDelete = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editCut = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editCopy = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editProperties = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._editNewState = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._dummyCommand = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._commandManager = new QuabeTro.Windows.Forms.CommandManagement.CommandManager();
			this._editNewPropertyRule = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
			this._mainPanel.SuspendLayout();
			this._leftPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
			this.SuspendLayout();
			// 
			// _mainPanel
			// 
			this._mainPanel.Controls.Add(this._modelProps);
			this._mainPanel.Controls.Add(this.label1);
			this._mainPanel.Controls.Add(this.splitter1);
			this._mainPanel.Controls.Add(this._leftPanel);
			this._mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._mainPanel.Location = new System.Drawing.Point(0, 0);
			this._mainPanel.Name = "_mainPanel";
			this._mainPanel.Size = new System.Drawing.Size(512, 392);
			this._mainPanel.TabIndex = 0;
			// 
			// _modelProps
			// 
			this._modelProps.CommandsVisibleIfAvailable = true;
			this._modelProps.Dock = System.Windows.Forms.DockStyle.Fill;
			this._modelProps.LargeButtons = false;
			this._modelProps.LineColor = System.Drawing.SystemColors.ScrollBar;
			this._modelProps.Location = new System.Drawing.Point(204, 23);
			this._modelProps.Name = "_modelProps";
			this._modelProps.Size = new System.Drawing.Size(308, 369);
			this._modelProps.TabIndex = 7;
			this._modelProps.Text = "PropertyGrid";
			this._modelProps.ViewBackColor = System.Drawing.SystemColors.Window;
			this._modelProps.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(204, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(308, 23);
			this.label1.TabIndex = 6;
			this.label1.Text = "&Object Properties:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(200, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 392);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// _leftPanel
			// 
			this._leftPanel.Controls.Add(this._policyTree);
			this._leftPanel.Controls.Add(this.label3);
			this._leftPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this._leftPanel.Location = new System.Drawing.Point(0, 0);
			this._leftPanel.Name = "_leftPanel";
			_layout.SetRestoreLayout(_leftPanel, true);			
			this._leftPanel.Size = new System.Drawing.Size(200, 392);
			this._leftPanel.TabIndex = 0;
			// 
			// _policyTree
			// 
			this._policyTree.ContextMenu = this._editMenu;
			this._policyTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this._policyTree.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this._policyTree.Location = new System.Drawing.Point(0, 23);
			this._policyTree.ManuallyFlushedUpdates = true;
			this._policyTree.Name = "_policyTree";
			this._policyTree.RootInstance = null;
			this._policyTree.SelectedEntry = null;
			this._policyTree.SelectedInstance = null;
			this._policyTree.Size = new System.Drawing.Size(200, 369);
			this._policyTree.TabIndex = 3;
			this._policyTree.SelectionChanged += new System.EventHandler(this._policyTree_SelectionChanged);
            // 
            // _editMenu
            // 
            this._editMenu.MenuItems.AddRange(
            new System.Windows.Forms.MenuItem[] {
            this._menuEditUndo,
            this._menuEditRedo,
            this.menuItem1,
            this._menuEditCut,
            this._menuEditCopy,
            this._menuEditPaste,
            this.menuItem3,
            this._menuEditDelete,
            this._menuEditClear,
            this.menuItem6,
            this._menuEditClone,
            this.menuItem8,
            this._menuEditNewRole,
            this._menuEditNewState,
            this._menuEditNewAction,
            this._menuEditNewProperty,
            this._menuEditNewActionRule,
            this._menuEditNewPropertyRule});
            // 
            // _menuEditUndo
            // 
            this._commandManager.SetCommand(this._menuEditUndo, this._editUndo);
            this._menuEditUndo.Index = 0;
            this._menuEditUndo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
            this._menuEditUndo.Text = "&Undo";
            // 
            // _menuEditRedo
            // 
            this._commandManager.SetCommand(this._menuEditRedo, this._editRedo);
            this._menuEditRedo.Index = 1;
            this._menuEditRedo.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
            this._menuEditRedo.Text = "&Redo";
            // 
            // menuItem1
            // 
            this._commandManager.SetCommand(this.menuItem1, this._dummyCommand);
            this.menuItem1.Index = 2;
            this.menuItem1.Text = "-";
            // 
            // _menuEditCut
            // 
            this._commandManager.SetCommand(this._menuEditCut, this._editCut);
            this._menuEditCut.Index = 3;
            this._menuEditCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this._menuEditCut.Text = "Cu&t";
            // 
            // _menuEditCopy
            // 
            this._commandManager.SetCommand(this._menuEditCopy, this._editCopy);
            this._menuEditCopy.Index = 4;
            this._menuEditCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this._menuEditCopy.Text = "&Copy";
            // 
            // _menuEditPaste
            // 
            this._commandManager.SetCommand(this._menuEditPaste, this._editPaste);
            this._menuEditPaste.Index = 5;
            this._menuEditPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this._menuEditPaste.Text = "&Paste";
            // 
            // menuItem3
            // 
            this._commandManager.SetCommand(this.menuItem3, this._dummyCommand);
            this.menuItem3.Index = 6;
            this.menuItem3.Text = "-";
            // 
            // _menuEditDelete
            // 
            this._commandManager.SetCommand(this._menuEditDelete, this._editDelete);
            this._menuEditDelete.Index = 7;
            this._menuEditDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
            this._menuEditDelete.Text = "&Delete";
            // 
            // _menuEditClear
            // 
            this._commandManager.SetCommand(this._menuEditClear, this._editClear);
            this._menuEditClear.Index = 8;
            this._menuEditClear.Text = "C&lear";
            // 
            // menuItem6
            // 
            this._commandManager.SetCommand(this.menuItem6, this._dummyCommand);
            this.menuItem6.Index = 9;
            this.menuItem6.Text = "-";
            // 
            // _menuEditClone
            // 
            this._commandManager.SetCommand(this._menuEditClone, this._editClone);
            this._menuEditClone.Index = 10;
            this._menuEditClone.Text = "Cl&one";
            // 
            // menuItem8
            // 
            this._commandManager.SetCommand(this.menuItem8, this._dummyCommand);
            this.menuItem8.Index = 11;
            this.menuItem8.Text = "-";
            // 
            // _menuEditNewRole
            // 
            this._commandManager.SetCommand(this._menuEditNewRole, this._editNewRole);
            this._menuEditNewRole.Index = 12;
            this._menuEditNewRole.Text = "New Rol&e";
            // 
            // _menuEditNewState
            // 
            this._commandManager.SetCommand(this._menuEditNewState, this._editNewState);
            this._menuEditNewState.Index = 13;
            this._menuEditNewState.Text = "New &State";
            // 
            // _menuEditNewAction
            // 
            this._commandManager.SetCommand(this._menuEditNewAction, this._editNewAction);
            this._menuEditNewAction.Index = 14;
            this._menuEditNewAction.Text = "New &Action";
            // 
            // _menuEditNewProperty
            // 
            this._commandManager.SetCommand(this._menuEditNewProperty, this._editNewProperty);
            this._menuEditNewProperty.Index = 15;
            this._menuEditNewProperty.Text = "New Propert&y";
            // 
            // _menuEditNewActionRule
            // 
            this._commandManager.SetCommand(this._menuEditNewActionRule, this._editNewActionRule);
            this._menuEditNewActionRule.Index = 16;
            this._menuEditNewActionRule.Text = "&New Action Rule";
            // 
            // _menuEditNewPropertyRule
            // 
            this._commandManager.SetCommand(this._menuEditNewPropertyRule, this._editNewPropertyRule);
            this._menuEditNewPropertyRule.Index = 17;
            this._menuEditNewPropertyRule.Text = "Ne&w Property Rule";
			// 
			// label3
			// 
			this.label3.Dock = System.Windows.Forms.DockStyle.Top;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label3.Location = new System.Drawing.Point(0, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(200, 23);
			this.label3.TabIndex = 2;
			this.label3.Text = "&Policy Tree:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _editNewProperty
			// 
			this._editNewProperty.GroupName = "model";
			this._editNewProperty.Name = "_editNewProperty";
			this._editNewProperty.SharedImageKey = "add_property.bmp";
			this._editNewProperty.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editNewProperty_CommandExecuted);
			// 
			// _editClear
			// 
			this._editClear.GroupName = "model";
			this._editClear.Name = "_editClear";
			this._editClear.SharedImageKey = "edit_clear.bmp";
			this._editClear.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editClear_CommandExecuted);
			// 
			// _editNewAction
			// 
			this._editNewAction.GroupName = "model";
			this._editNewAction.Name = "_editNewAction";
			this._editNewAction.SharedImageKey = "add_action.bmp";
			this._editNewAction.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editNewAction_CommandExecuted);
			// 
			// _editPaste
			// 
			this._editPaste.GroupName = "model";
			this._editPaste.Name = "_editPaste";
			this._editPaste.SharedImageKey = "edit_paste.bmp";
			this._editPaste.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editPaste_CommandExecuted);
			// 
			// _editUndo
			// 
			this._editUndo.Name = "_editUndo";
			this._editUndo.SharedImageKey = "edit_undo.bmp";
			this._editUndo.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editUndo_CommandExecuted);
			// 
			// _editClone
			// 
			this._editClone.GroupName = "model";
			this._editClone.Name = "_editClone";
			this._editClone.SharedImageKey = "edit_clone.bmp";
			this._editClone.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editClone_CommandExecuted);
			// 
			// _editNewActionRule
			// 
			this._editNewActionRule.GroupName = "model";
			this._editNewActionRule.Name = "_editNewActionRule";
			this._editNewActionRule.SharedImageKey = "add_actionrule.bmp";
			this._editNewActionRule.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editNewActionRule_CommandExecuted);
			// 
			// _viewExpandAll
			// 
			this._viewExpandAll.GroupName = "model";
			this._viewExpandAll.Name = "_viewExpandAll";
			this._viewExpandAll.SharedImageKey = null;
			this._viewExpandAll.Text = "E&xpand All";
			this._viewExpandAll.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._viewExpandAll_CommandExecuted);
			// 
			// _editRedo
			// 
			this._editRedo.Name = "_editRedo";
			this._editRedo.SharedImageKey = "edit_redo.bmp";
			this._editRedo.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editRedo_CommandExecuted);
			// 
			// _editNewRole
			// 
			this._editNewRole.GroupName = "model";
			this._editNewRole.Name = "_editNewRole";
			this._editNewRole.SharedImageKey = "add_role.bmp";
			this._editNewRole.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editNewRole_CommandExecuted);
			// 
			// _viewCollapseAll
			// 
			this._viewCollapseAll.GroupName = "model";
			this._viewCollapseAll.Name = "_viewCollapseAll";
			this._viewCollapseAll.SharedImageKey = null;
			this._viewCollapseAll.Text = "&Collapse All";
			this._viewCollapseAll.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._viewCollapseAll_CommandExecuted);
			// 
			// _editDelete
			// 
			this._editDelete.GroupName = "model";
			this._editDelete.Name = "_editDelete";
			this._editDelete.SharedImageKey = "edit_delete.bmp";
			this._editDelete.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editDelete_CommandExecuted);
			// 
			// _editCut
			// 
			this._editCut.GroupName = "model";
			this._editCut.Name = "_editCut";
			this._editCut.SharedImageKey = "edit_cut.bmp";
			this._editCut.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editCut_CommandExecuted);
			// 
			// _editCopy
			// 
			this._editCopy.GroupName = "model";
			this._editCopy.Name = "_editCopy";
			this._editCopy.SharedImageKey = "edit_copy.bmp";
			this._editCopy.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editCopy_CommandExecuted);
			// 
			// _editProperties
			// 
			this._editProperties.GroupName = "model";
			this._editProperties.Name = "_editProperties";
			this._editProperties.SharedImageKey = null;
			this._editProperties.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editProperties_CommandExecuted);
			// 
			// _editNewState
			// 
			this._editNewState.GroupName = "model";
			this._editNewState.Name = "_editNewState";
			this._editNewState.SharedImageKey = "add_state.bmp";
			this._editNewState.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editNewState_CommandExecuted);
			// 
			// _dummyCommand
			// 
			this._dummyCommand.Name = "_dummyCommand";
			this._dummyCommand.SharedImageKey = null;
			// 
			// _commandManager
			// 
			this._commandManager.Commands.AddRange(new QuabeTro.Windows.Forms.CommandManagement.Command[] {
            this._editUndo,
            this._editRedo,
            this._dummyCommand,
            this._editCut,
            this._editCopy,
            this._editPaste,
            this._editDelete,
            this._editClear,
            this._editClone,
            this._editNewRole,
            this._editNewState,
            this._editNewAction,
            this._editNewProperty,
            this._editNewActionRule,
            this._editNewPropertyRule,
            this._viewExpandAll,
            this._viewCollapseAll,
            this._editProperties});
            this._commandManager.ExecuteException += new QuabeTro.Windows.Forms.CommandManagement.ExecuteExceptionEventHandler(this._commandManager_ExecuteException);
            this._commandManager.RefreshCommandState += new System.EventHandler(this._commandManager_RefreshCommandState);
            // 
            // _editNewPropertyRule
            // 
            this._editNewPropertyRule.Name = "_editNewPropertyRule";
            this._editNewPropertyRule.SharedImageKey = "add_propertyrule.bmp";
            this._editNewPropertyRule.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._editNewPropertyRule_CommandExecuted);
            // 
            // PolicyDesignModelContextControl
            // 
            this.Controls.Add(this._mainPanel);
            this.Name = "PolicyDesignModelContextControl";
            this.Size = new System.Drawing.Size(512, 392);
            this._mainPanel.ResumeLayout(false);
            this._leftPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._commandManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
            this.ResumeLayout(false);
		}

		void System.ComponentModel.ISupportInitialize.BeginInit()
		{
            ((System.ComponentModel.ISupportInitialize)this._layout).BeginInit();
        }

        void System.ComponentModel.ISupportInitialize.EndInit()
        {
            ((System.ComponentModel.ISupportInitialize)this._layout).EndInit();
        }
		#endregion
	}
}
