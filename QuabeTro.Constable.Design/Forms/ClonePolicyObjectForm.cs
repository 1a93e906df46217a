/*
 * A dialog that clones a named object from a policy collection into a new object, which can have a
 * different type and a new id, along with copies of the rules tied to the original.
 * CloningNamedObjectHandler supplies the caption, the candidate objects, the rules to be cloned
 * and how each rule's constructor arguments are remapped. The form shows those rules in a preview
 * tree through PreviewPolicyAdapter, where the user can delete rules or bring them all back. The
 * command manager's RefreshCommandState recomputes which commands are enabled, and OK is enabled
 * only when the new id is not already in the collection and at least one rule remains. On OK the
 * new object and the rule copies are added inside one undo group.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuabeTro.ComponentModel;
using QuabeTro.Constable.Design.Cloning;
using QuabeTro.Constable.Design.TypeInfos;
using QuabeTro.Constable.Model;
using QuabeTro.Design;
using QuabeTro.Design.Controls;
using QuabeTro.Windows.Forms;
using QuabeTro.Windows.Forms.CommandManagement;

namespace QuabeTro.Constable.Design.Forms {
	public class ClonePolicyObjectForm : Form {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label _infoTip;
		private System.Windows.Forms.Button _cancel;
		private System.Windows.Forms.Button _ok;
		private System.Windows.Forms.TabControl _tabs;
		private System.Windows.Forms.TabPage _settingsPage;
		private System.Windows.Forms.Button _buttonChangeClonedObjectType;
		private System.Windows.Forms.TextBox _clonedObjectTypeName;
		private System.Windows.Forms.Label label1;
		private InstanceView _previewRulesTree;
		private System.Windows.Forms.ToolTip _tooltips;
		private CommandManager _commandManager;
		private System.Windows.Forms.ErrorProvider _error;
		private Command _cmdChangeClonedObjectType;
		private Command _cmdOk;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox _clonedObject;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox _clonedObjectId;
		private ControlLayoutRestorer _layout;
		private Command _cmdDeleteRule;
		private System.Windows.Forms.ContextMenu _previewRulesMenu;
		private System.Windows.Forms.MenuItem menuItem1;
		private Command _cmdShowAllRules;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private Command _cmdCancel;
		/// <summary>
		/// Supplied by the caller and may be null; in that case OK records its changes in a fresh
		/// engine that nothing else keeps.
		/// </summary>
		private UndoEngine _undoEngine;
		private CloningNamedObjectHandler _handler;

		/// <summary>
		/// InitializeComponent runs before the argument check, so the controls already exist when a
		/// null handler throws.
		/// </summary>
		public ClonePolicyObjectForm(CloningNamedObjectHandler handler, UndoEngine undoEngine) {
			InitializeComponent();

			ValidationHelper.ValidateNotNullArgument(handler, "handler");

			this._handler = handler;
			this._undoEngine = undoEngine;
		}	

		/// <summary>
		/// The components container holds the tooltips, commands and layout restorer that were
		/// created with it, so disposing it releases them too.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (this.components != null) {
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ClonePolicyObjectForm));
			this._infoTip = new System.Windows.Forms.Label();
			this._cancel = new System.Windows.Forms.Button();
			this._ok = new System.Windows.Forms.Button();
			this._tabs = new System.Windows.Forms.TabControl();
			this._settingsPage = new System.Windows.Forms.TabPage();
			this._clonedObjectId = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this._previewRulesTree = new QuabeTro.Design.Controls.InstanceView();
			this._previewRulesMenu = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.label3 = new System.Windows.Forms.Label();
			this._clonedObject = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this._buttonChangeClonedObjectType = new System.Windows.Forms.Button();
			this._clonedObjectTypeName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this._tooltips = new System.Windows.Forms.ToolTip(this.components);
			this._commandManager = new QuabeTro.Windows.Forms.CommandManagement.CommandManager();
			this._cmdCancel = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdOk = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdDeleteRule = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdShowAllRules = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._cmdChangeClonedObjectType = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._error = new System.Windows.Forms.ErrorProvider();
			this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
			this._tabs.SuspendLayout();
			this._settingsPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
			this.SuspendLayout();
			// 
			// _infoTip
			// 
			this._infoTip.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._infoTip.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._infoTip.Location = new System.Drawing.Point(16, 366);
			this._infoTip.Name = "_infoTip";
			this._infoTip.Size = new System.Drawing.Size(510, 40);
			this._infoTip.TabIndex = 0;
			this._infoTip.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _cancel
			// 
			this._cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._commandManager.SetCommand(this._cancel, this._cmdCancel);
			this._cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancel.Location = new System.Drawing.Point(454, 414);
			this._cancel.Name = "_cancel";
			this._cancel.Size = new System.Drawing.Size(72, 23);
			this._cancel.TabIndex = 2;
			this._cancel.Text = "Cancel";
			// 
			// _ok
			// 
			this._ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._commandManager.SetCommand(this._ok, this._cmdOk);
			this._error.SetIconAlignment(this._ok, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
			this._error.SetIconPadding(this._ok, 16);
			this._ok.Location = new System.Drawing.Point(374, 414);
			this._ok.Name = "_ok";
			this._ok.Size = new System.Drawing.Size(72, 23);
			this._ok.TabIndex = 1;
			this._ok.Text = "OK";
			// 
			// _tabs
			// 
			this._tabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._tabs.Controls.Add(this._settingsPage);
			this._tabs.Location = new System.Drawing.Point(16, 16);
			this._tabs.Name = "_tabs";
			this._tabs.SelectedIndex = 0;
			this._tabs.Size = new System.Drawing.Size(510, 342);
			this._tabs.TabIndex = 0;
			// 
			// _settingsPage
			// 
			this._settingsPage.Controls.Add(this._clonedObjectId);
			this._settingsPage.Controls.Add(this.label4);
			this._settingsPage.Controls.Add(this._previewRulesTree);
			this._settingsPage.Controls.Add(this.label3);
			this._settingsPage.Controls.Add(this._clonedObject);
			this._settingsPage.Controls.Add(this.label2);
			this._settingsPage.Controls.Add(this._buttonChangeClonedObjectType);
			this._settingsPage.Controls.Add(this._clonedObjectTypeName);
			this._settingsPage.Controls.Add(this.label1);
			this._settingsPage.Location = new System.Drawing.Point(4, 22);
			this._settingsPage.Name = "_settingsPage";
			this._settingsPage.Size = new System.Drawing.Size(502, 316);
			this._settingsPage.TabIndex = 0;
			this._settingsPage.Text = "Settings";
			// 
			// _clonedObjectId
			// 
			this._clonedObjectId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this._clonedObjectId.Location = new System.Drawing.Point(16, 80);
			this._clonedObjectId.Name = "_clonedObjectId";
			this._clonedObjectId.Size = new System.Drawing.Size(390, 21);
			this._clonedObjectId.TabIndex = 3;
			this._clonedObjectId.Text = "";
			this._tooltips.SetToolTip(this._clonedObjectId, "The ID of the newly created clone.");
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.label4.Location = new System.Drawing.Point(16, 64);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(390, 23);
			this.label4.TabIndex = 2;
			this.label4.Text = "New Object &ID:";
			// 
			// _previewRulesTree
			// 
			this._previewRulesTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this._previewRulesTree.ContextMenu = this._previewRulesMenu;
			this._previewRulesTree.Location = new System.Drawing.Point(16, 176);
			this._previewRulesTree.ManuallyFlushedUpdates = true;
			this._previewRulesTree.Name = "_previewRulesTree";
			this._previewRulesTree.RootInstance = null;
			this._previewRulesTree.SelectedEntry = null;
			this._previewRulesTree.SelectedInstance = null;
			this._previewRulesTree.Size = new System.Drawing.Size(472, 128);
			this._previewRulesTree.TabIndex = 8;
			this._tooltips.SetToolTip(this._previewRulesTree, "A set of rules that will be automatically created and associated with the new obj" +
				"ect (press DEL to remove a rule).");
			// 
			// _previewRulesMenu
			// 
			this._previewRulesMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.menuItem1,
																							  this.menuItem2,
																							  this.menuItem3});
			// 
			// menuItem1
			// 
			this._commandManager.SetCommand(this.menuItem1, this._cmdDeleteRule);
			this.menuItem1.Index = 0;
			this.menuItem1.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.menuItem1.Text = "&Delete";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// menuItem3
			// 
			this._commandManager.SetCommand(this.menuItem3, this._cmdShowAllRules);
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "&Show All Rules";
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.label3.Location = new System.Drawing.Point(16, 160);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(390, 23);
			this.label3.TabIndex = 7;
			this.label3.Text = "&Preview Cloned Rules:";
			// 
			// _clonedObject
			// 
			this._clonedObject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this._clonedObject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._clonedObject.Location = new System.Drawing.Point(16, 32);
			this._clonedObject.Name = "_clonedObject";
			this._clonedObject.Size = new System.Drawing.Size(390, 21);
			this._clonedObject.TabIndex = 1;
			this._tooltips.SetToolTip(this._clonedObject, "A list of object that you can clone.");
			this._clonedObject.SelectedIndexChanged += new System.EventHandler(this._clonedObject_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.label2.Location = new System.Drawing.Point(16, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(390, 23);
			this.label2.TabIndex = 0;
			this.label2.Text = "&Original Object:";
			// 
			// _buttonChangeClonedObjectType
			// 
			this._buttonChangeClonedObjectType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._commandManager.SetCommand(this._buttonChangeClonedObjectType, this._cmdChangeClonedObjectType);
			this._buttonChangeClonedObjectType.Location = new System.Drawing.Point(414, 128);
			this._buttonChangeClonedObjectType.Name = "_buttonChangeClonedObjectType";
			this._buttonChangeClonedObjectType.Size = new System.Drawing.Size(72, 23);
			this._buttonChangeClonedObjectType.TabIndex = 6;
			this._buttonChangeClonedObjectType.Text = "&Change...";
			// 
			// _clonedObjectTypeName
			// 
			this._clonedObjectTypeName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this._clonedObjectTypeName.Location = new System.Drawing.Point(16, 128);
			this._clonedObjectTypeName.Name = "_clonedObjectTypeName";
			this._clonedObjectTypeName.ReadOnly = true;
			this._clonedObjectTypeName.Size = new System.Drawing.Size(390, 21);
			this._clonedObjectTypeName.TabIndex = 5;
			this._clonedObjectTypeName.Text = "";
			this._tooltips.SetToolTip(this._clonedObjectTypeName, "The type of the newly created clone (can differ from the original object\'s type).");
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.label1.Location = new System.Drawing.Point(16, 112);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(390, 23);
			this.label1.TabIndex = 4;
			this.label1.Text = "New Object &Type:";
			// 
			// _commandManager
			// 
			this._commandManager.Commands.AddRange(new QuabeTro.Windows.Forms.CommandManagement.Command[] {
																											  this._cmdCancel,
																											  this._cmdOk,
																											  this._cmdDeleteRule,
																											  this._cmdShowAllRules,
																											  this._cmdChangeClonedObjectType});
			this._commandManager.ExecuteException += new QuabeTro.Windows.Forms.CommandManagement.ExecuteExceptionEventHandler(this._commandManager_ExecuteException);
			this._commandManager.RefreshCommandState += new System.EventHandler(this._commandManager_RefreshCommandState);
			// 
			// _cmdCancel
			// 
			this._cmdCancel.Name = "_cmdCancel";
			this._cmdCancel.SharedImageKey = null;
			this._cmdCancel.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._cmdCancel_CommandExecuted);
			// 
			// _cmdOk
			// 
			this._cmdOk.Name = "_cmdOk";
			this._cmdOk.SharedImageKey = null;
			this._cmdOk.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._cmdOk_CommandExecuted);
			// 
			// _cmdDeleteRule
			// 
			this._cmdDeleteRule.Name = "_cmdDeleteRule";
			this._cmdDeleteRule.SharedImageKey = null;
			this._cmdDeleteRule.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._cmdDeleteRule_CommandExecuted);
			// 
			// _cmdShowAllRules
			// 
			this._cmdShowAllRules.Name = "_cmdShowAllRules";
			this._cmdShowAllRules.SharedImageKey = null;
			this._cmdShowAllRules.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._cmdShowAllRules_CommandExecuted);
			// 
			// _cmdChangeClonedObjectType
			// 
			this._cmdChangeClonedObjectType.Name = "_cmdChangeClonedObjectType";
			this._cmdChangeClonedObjectType.SharedImageKey = null;
			this._cmdChangeClonedObjectType.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._cmdChangeClonedObjectType_CommandExecuted);
			// 
			// _error
			// 
			this._error.ContainerControl = this;
			// 
			// ClonePolicyObjectForm
			// 
			this.AcceptButton = this._ok;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this._cancel;
			this.ClientSize = new System.Drawing.Size(544, 445);
			this.Controls.Add(this._tabs);
			this.Controls.Add(this._cancel);
			this.Controls.Add(this._ok);
			this.Controls.Add(this._infoTip);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(424, 384);
			this.Name = "ClonePolicyObjectForm";
			this._layout.SetRestoreLayout(this, true);
			this.ShowInTaskbar = false;
			this.Text = "ClonePolicyObjectForm";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ClonePolicyObjectForm_KeyDown);
			this._tabs.ResumeLayout(false);
			this._settingsPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
			this.ResumeLayout(false);

		}

		protected CloningNamedObjectHandler CloningHandler {
			get { return this._handler; }
		}

		/// <summary>
		/// Any exception while filling the dialog is shown to the user, and base.OnLoad still runs
		/// afterwards, so the form opens partly filled instead of failing.
		/// </summary>
		protected override void OnLoad(System.EventArgs e) {
			try {
				this.Text = this.CloningHandler.DialogCaption;
				this._infoTip.Text = this.CloningHandler.DialogInfoTip;

				foreach (NamedObjectBase obj in this.CloningHandler.GetTemplateObjectPolicyCollection()) {
					this._clonedObject.Items.Add(obj);
				}
				// Setting SelectedItem raises SelectedIndexChanged, which assigns the template
				// back to the handler and builds a preview before the last step below builds it
				// again.
				this._clonedObject.SelectedItem = this.CloningHandler.TemplateObject;

				Type[] types = Context.GetAvailableTypes(
					this.CloningHandler.GetTemplateObjectBaseType(),
					DesignHelper.GetAssemblyFilterUsedForSelectType(),
					DesignHelper.GetTypeFilterUsedForSelectType());
				// With one available type or none there is nothing else to pick, so the Change
				// command stays disabled.
				this._cmdChangeClonedObjectType.Enabled = types.Length > 1;
				this._clonedObjectTypeName.Text = this.CloningHandler.TemplateObject.GetType().FullName;
				// The Tag holds the Type that OK instantiates; the Text is only what the user
				// sees.
				this._clonedObjectTypeName.Tag = this.CloningHandler.TemplateObject.GetType();
				// The proposed id is derived from the template's id and made unique in the
				// template's collection; RefreshCommandState checks it again after each edit.
				this._clonedObjectId.Text = DesignHelper.GenerateUniqueNamedObjectId(this.CloningHandler.GetTemplateObjectPolicyCollection(), this.CloningHandler.TemplateObject.Id);

				types = Context.GetAvailableTypes(typeof(ActionRule),
					DesignHelper.GetAssemblyFilterUsedForSelectType(),
					DesignHelper.GetTypeFilterUsedForSelectType());
				types = Context.GetAvailableTypes(typeof(PropertyRule),
					DesignHelper.GetAssemblyFilterUsedForSelectType(),
					DesignHelper.GetTypeFilterUsedForSelectType());

				this._previewRulesTree.RootInstance = new PreviewPolicyAdapter(this);
			}
			catch (Exception ex) {
				DesignHelper.ShowError(ex);
			}
			base.OnLoad(e);
		}

		private void SetupTypeNameAndEnableChangeTypeCommand(
			Type type,
			TextBox typeNameBox,
			Command command) {
			typeNameBox.Text = type.FullName;
			typeNameBox.Tag = type;
			Type[] types = Context.GetAvailableTypes(
				type,
				DesignHelper.GetAssemblyFilterUsedForSelectType(),
				DesignHelper.GetTypeFilterUsedForSelectType());
			command.Enabled = types.Length > 1;
		}

		/// <summary>
		/// Choosing another original object points the handler's TemplateObject at it and rebuilds
		/// the preview so the rule list matches; the type and id fields are left as they were.
		/// </summary>
		private void _clonedObject_SelectedIndexChanged(object sender, System.EventArgs e) {
			try {
				Cursor.Current = Cursors.WaitCursor;
				this.CloningHandler.TemplateObject = (NamedObjectBase)this._clonedObject.SelectedItem;

				this._previewRulesTree.RootInstance = new PreviewPolicyAdapter(this);
			}
			finally {
				Cursor.Current = Cursors.Default;
			}
		}

		private void _previewRulesTree_SelectionChanged(object sender, System.EventArgs e) {

		}

		/// <summary>
		/// A null result means the selection was cancelled, so the current type stays unchanged.
		/// </summary>
		private void _cmdChangeClonedObjectType_CommandExecuted(object sender, CommandEventArgs e) {
			Type newObjectType =
				DesignHelper.SelectType(this, this.CloningHandler.GetTemplateObjectBaseType());
			if (newObjectType != null) {
				this._clonedObjectTypeName.Text = newObjectType.FullName;
				this._clonedObjectTypeName.Tag = newObjectType;
			}
		}

		private void _cmdOk_CommandExecuted(object sender, CommandEventArgs e) {
			try {
				Cursor.Current = Cursors.WaitCursor;

				// Id is assigned after CopyProperties so the entered id is the one that remains,
				// even if copying carries the template's value across.
				NamedObjectBase newObject = DesignHelper.CreateNewNamedObjectNoPrompt((Type)this._clonedObjectTypeName.Tag);
				DesignHelper.CopyProperties(this.CloningHandler.TemplateObject, newObject);
				newObject.Id = this._clonedObjectId.Text;

				UndoEngine engine = this._undoEngine;
				if (engine == null) {
					engine = new UndoEngine();
				}
				// Commit is reached only when every add succeeds; an exception skips it and also
				// skips setting DialogResult, leaving the dialog open while ExecuteException
				// reports the error.
				using (UndoEngine.UndoGroup group = engine.BeginUndoGroup(
					this.CloningHandler.DialogCaption)) {
					this.CloningHandler.GetTemplateObjectPolicyCollection().Add(newObject);

					// The adapter's collections reflect the user's deletions, so rules removed
					// from the preview are not cloned.
					PreviewPolicyAdapter adapter = (PreviewPolicyAdapter)this._previewRulesTree.RootInstance;

					if (this.CloningHandler.ClonesActionRules) {
						CloneActionRules(adapter.ActionRules, newObject);
					}
					if (this.CloningHandler.ClonesPropertyRules) {
						ClonePropertyRules(adapter.PropertyRules, newObject);
					}
					group.Commit();
				}

				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			finally {
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// For each previewed rule, the handler may rewrite the four seeded arguments by ref or
		/// return false to skip that rule. A rule of the same runtime type is then built, its other
		/// properties are copied, and it is added to the handler's
		/// TemplateObjectPolicy.ActionRules.
		/// </summary>
		private void CloneActionRules(
			ActionRuleCollection templateRules,
			NamedObjectBase clonedObject) {
			foreach (ActionRule templateRule in templateRules) {
				QuabeTro.Constable.Model.Action action = templateRule.Action;
				Role role = templateRule.Role;
				State state = templateRule.State;
				State targetState = templateRule.TargetState;
				if (this.CloningHandler.GetClonedActionRuleConstructorArguments(
					templateRule,
					clonedObject,
					ref action,
					ref role,
					ref state,
					ref targetState)) {

					ActionRule newRule = DesignHelper.CreateActionRuleInstance(
						templateRule.GetType(),
						action,
						role,
						state,
						targetState);
					DesignHelper.CopyProperties(templateRule, newRule);
					this.CloningHandler.TemplateObjectPolicy.ActionRules.Add(newRule);
				}
			}
		}

		/// <summary>
		/// Works like CloneActionRules with three arguments (property, role, state), adding the new
		/// rules to TemplateObjectPolicy.PropertyRules.
		/// </summary>
		private void ClonePropertyRules(
			PropertyRuleCollection templateRules,
			NamedObjectBase clonedObject) {
			foreach (PropertyRule templateRule in templateRules) {
				Property property = templateRule.Property;
				Role role = templateRule.Role;
				State state = templateRule.State;
				if (this.CloningHandler.GetClonedPropertyRuleConstructorArguments(
					templateRule,
					clonedObject,
					ref property,
					ref role,
					ref state)) {

					PropertyRule newRule = DesignHelper.CreatePropertyRuleInstance(
						templateRule.GetType(),
						property,
						role,
						state);
					DesignHelper.CopyProperties(templateRule, newRule);
					this.CloningHandler.TemplateObjectPolicy.PropertyRules.Add(newRule);
				}
			}
		}

		private void _cmdCancel_CommandExecuted(object sender, CommandEventArgs e) {
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Root object for the preview tree: the TypeInfo attribute gives it policy type info, and
		/// the ExpandableProperty order values 0 and 1 list action rules before property rules.
		/// </summary>
		[TypeInfo(typeof(PolicyTypeInfo))]
		private class PreviewPolicyAdapter {
			private ClonePolicyObjectForm _owner;
			private UpdatableActionRuleCollection _actionRules;
			private UpdatablePropertyRuleCollection _propertyRules;

			public PreviewPolicyAdapter(ClonePolicyObjectForm owner) {
				this._owner = owner;
				this.Refresh();
			}

			/// <summary>
			/// Each call builds new collections, which throws away earlier deletions. IsDirty is
			/// cleared after filling so that changes made during the fill do not count as user
			/// edits.
			/// </summary>
			public void Refresh() {
				this._actionRules = new UpdatableActionRuleCollection();
				if (this._owner.CloningHandler.ClonesActionRules) {
					this._owner.CloningHandler.GetActionRulesToBeCloned(this._actionRules);
				}
				this._actionRules.IsDirty = false;

				this._propertyRules = new UpdatablePropertyRuleCollection();
				if (this._owner.CloningHandler.ClonesPropertyRules) {
					this._owner.CloningHandler.GetPropertyRulesToBeCloned(this._propertyRules);
				}
				this._propertyRules.IsDirty = false;
			}

			[ExpandableProperty(true, 0)]
			public UpdatableActionRuleCollection ActionRules {
				get { return this._actionRules; }
			}

			[ExpandableProperty(true, 1)]
			public UpdatablePropertyRuleCollection PropertyRules {
				get { return this._propertyRules; }
			}

			public override string ToString() {
				return ResHelper.GetString("Info.PreviewClonedRules");
			}
		}

		/// <summary>
		/// IsDirty becomes true on any change propagated after the last reset; RefreshCommandState
		/// uses it to enable Show All Rules.
		/// </summary>
		private class UpdatableActionRuleCollection : ActionRuleCollection {
			private bool _isDirty;

			public UpdatableActionRuleCollection() : base(new FullControlStandaloneCollectionUpdater()) {
			}

			public bool IsDirty {
				get { return _isDirty; }
				set { _isDirty = value; }
			}

			protected override void PropagateChangedEvent(object sender, ChangeEventArgs e) {
				this._isDirty = true;
				base.PropagateChangedEvent (sender, e);
			}
		}

		private class UpdatablePropertyRuleCollection : PropertyRuleCollection {
			private bool _isDirty;

			public UpdatablePropertyRuleCollection() : base(new FullControlStandaloneCollectionUpdater()) {
			}
			
			public bool IsDirty {
				get { return _isDirty; }
				set { _isDirty = value; }
			}

			protected override void PropagateChangedEvent(object sender, ChangeEventArgs e) {
				this._isDirty = true;
				base.PropagateChangedEvent (sender, e);
			}
		}

		/// <summary>
		/// Passes true for all four base constructor flags; both preview collections are built with
		/// it.
		/// </summary>
		private class FullControlStandaloneCollectionUpdater : CollectionUpdaterBase {
			public FullControlStandaloneCollectionUpdater() :
				base(true, true, true, true) {
			}
		}

		private void _cmdDeleteRule_CommandExecuted(object sender, CommandEventArgs e) {
			try {
				// A selected node that does not resolve to a rule, such as a collection node or
				// the root, makes Delete do nothing.
				RuleBase rule = DesignHelper.GetRealObservedInstance(this._previewRulesTree.SelectedInstance) as RuleBase;
				if (rule == null) {
					return;
				}

				PreviewPolicyAdapter policy = (PreviewPolicyAdapter)this._previewRulesTree.RootInstance;
				if (rule is ActionRule) {
					policy.ActionRules.Remove((ActionRule)rule);
				}
				else if (rule is PropertyRule) {
					policy.PropertyRules.Remove((PropertyRule)rule);
				}

				// The tree uses ManuallyFlushedUpdates, so it is refreshed explicitly to show the
				// removal.
				this._previewRulesTree.Refresh();
			}
			catch (Exception ex) {
				DesignHelper.ShowError(ex);
			}

		}

		private void ClonePolicyObjectForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// KeyPreview routes Delete here from any child control. It removes a rule only while a
			// rule is selected and the preview tree has the focus.
			if (e.KeyData == Keys.Delete && this._cmdDeleteRule.Enabled && this._previewRulesTree.ContainsFocus) {
				e.Handled = true;
				this._cmdDeleteRule.Execute();
			}
		}

		/// <summary>
		/// Rebuilds both collections from the handler, restoring deleted rules and clearing both
		/// dirty flags, which disables this command again.
		/// </summary>
		private void _cmdShowAllRules_CommandExecuted(object sender, CommandEventArgs e) {
			((PreviewPolicyAdapter)this._previewRulesTree.RootInstance).Refresh();
			this._previewRulesTree.Refresh();
		}

		/// <summary>
		/// For example, if the collection holds an object with id "Doc1" and the box says "Doc1",
		/// the error icon appears next to OK and OK is disabled. Changing the box to "Doc2" clears
		/// the error, and OK is enabled when the preview still holds at least one rule.
		/// </summary>
		private void _commandManager_RefreshCommandState(object sender, System.EventArgs e) {
			bool clonedIdNotUnique = this.CloningHandler.GetTemplateObjectPolicyCollection().ContainsId(this._clonedObjectId.Text);
			if (clonedIdNotUnique) {
				this._error.SetError(this._ok, ResHelper.GetString("Err.NewIdNotUnique", this._clonedObjectId.Text));
			}
			else {
				// An empty string removes the error icon from OK.
				this._error.SetError(this._ok, "");
			}
			PreviewPolicyAdapter adapter = this._previewRulesTree.RootInstance as PreviewPolicyAdapter;
			this._cmdOk.Enabled =
				adapter != null
				&& !clonedIdNotUnique
				&& (adapter.ActionRules.Count + adapter.PropertyRules.Count) > 0;

			// Delete is enabled only while the tree selection resolves to a rule, and the form's
			// KeyDown handler checks this too.
			this._cmdDeleteRule.Enabled = ((DesignHelper.GetRealObservedInstance(this._previewRulesTree.SelectedInstance) as RuleBase) != null);
			this._cmdShowAllRules.Enabled = adapter != null
				&& (adapter.ActionRules.IsDirty || adapter.PropertyRules.IsDirty);

			this._cmdCancel.Enabled = true;
		}

		/// <summary>
		/// Reports exceptions thrown by commands and marks them handled; if showing the error
		/// itself fails, the failure is traced instead, so this handler never throws.
		/// </summary>
		private void _commandManager_ExecuteException(
			object sender,
			QuabeTro.Windows.Forms.CommandManagement.ExecuteExceptionEventArgs e) {
			try {
				DesignHelper.ShowError(e.Exception.Message, e.Exception, this);
				e.Handled = true;
			}
			catch (Exception ex) {
				TraceHelper.TraceError(ex.ToString());
			}
		}

	}
}
