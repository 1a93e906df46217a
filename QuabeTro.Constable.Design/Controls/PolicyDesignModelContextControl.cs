/*
 * Presents an authorization policy as a tree beside a property grid and routes every edit and view
 * action through one CommandManager. The constructor runs InitializeComponent and then
 * LoadPolicyViewAdapterCommands, which finds view adapter types, creates one instance of each and
 * registers a command for it. ContextActivated stores the host and, on first use, selects the
 * first adapter as the tree's root. The PolicyDocument setter binds the policy to that root, and
 * AddContextCommands copies the commands into the host's menus and toolbar. State is shared
 * through _document, _host and _commandManager, and most host work runs only between
 * ContextActivated and ContextDeactivated.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using QuabeTro.Windows.Forms.CommandManagement;
using QuabeTro.Design;
using QuabeTro.Design.Clipboard;
using QuabeTro.Design.Controls;
using QuabeTro.Constable.Model;
using QuabeTro.Constable.Design.Cloning;
using QuabeTro.Constable.Design.Views;
using QuabeTro.Constable.Design.Forms;
using QuabeTro.Constable.Design.Persistence;

namespace QuabeTro.Constable.Design.Controls
{
	[PolicyDesignContextControl("Model", "Authorization Policy Model")]
	[QuabeTro.ComponentModel.Ordinal(0)]
	public partial class PolicyDesignModelContextControl : ISupportInitialize, IPolicyDesignContextControl
	{
		/// <summary>
		/// Set only through the PolicyDocument property, which also moves the PolicyDocumentChanged
		/// subscription. The handlers for New, Paste and the rule commands read
		/// PolicyDocument.Policy directly, and RefreshCommandState enables those commands only
		/// while a policy is present.
		/// </summary>
		private PolicyDocument _document;
		/// <summary>
		/// Non-null only between ContextActivated and ContextDeactivated; while it is null,
		/// AddContextCommands and RefreshCommandState return at once.
		/// </summary>
		private IPolicyDesignHost _host;

		#region IPolicyDesignContextControl Members

		public bool IsDefaultContext
		{
			get { return true; }
		}

		/// <summary>
		/// A null host is ignored and the previous host is kept. When no adapter command is checked
		/// yet, the first one is run through the same handler a click would use. Its root replaces
		/// the tree's current one. If no adapters were discovered, the tree keeps whatever root the
		/// PolicyDocument setter gave it.
		/// </summary>
		public void ContextActivated(IPolicyDesignHost host)
		{
			if (host == null)
			{
				return;
			}
			_host = host;

			if (GetCheckedPolicyViewAdapterCommand() == null)
			{
				PolicyViewAdapterCommand command = GetFirstPolicyViewAdapterCommand();
				if (command != null)
				{
					HandlePolicyViewAdapterCommandExecuted(command, new CommandEventArgs(command));
				}
			}
		}

		/// <summary>
		/// After this, command state refreshes do nothing until the next activation.
		/// </summary>
		public void ContextDeactivated()
		{	
			_host = null;
		}

		public PolicyDocument PolicyDocument
		{
			get	{ return _document; }
			// The old document is unsubscribed before it is replaced, so a swapped-out document no
			// longer calls back. A null value empties the tree. If a view adapter is the root,
			// only its Policy is exchanged, which keeps the chosen view. Otherwise the policy
			// itself becomes the root. The root entry is then expanded so its first level is
			// visible.
			set
			{
				if (_document != null)
				{
					// Removal with a new delegate works because delegates compare equal when their
					// target and method match.
					_document.PolicyDocumentChanged -= new EventHandler(HandlePolicyDocumentChanged);
				}

				_document = value;

				if (_document == null)
				{
					_policyTree.RootInstance = null;
					Refresh();
					return;
				}

				_document.PolicyDocumentChanged += new EventHandler(HandlePolicyDocumentChanged);

				if (_policyTree.RootInstance is PolicyViewAdapter)
				{
					((PolicyViewAdapter)_policyTree.RootInstance).Policy = value.Policy;
					_policyTree.Refresh();
				}
				else
				{
					_policyTree.RootInstance = value.Policy;
				}
				Refresh();
				if (_policyTree.RootEntry != null)
				{
					_policyTree.RootEntry.Expand();
				}
			}
		}

		/// <summary>
		/// Each item of the tree's context menu is copied into the host's Edit menu and toolbar.
		/// The copies share the same Command objects, so enabling and execution stay in one place.
		/// After that, Expand All, Collapse All and one entry per view adapter are added to the
		/// View menu, with a matching toolbar dropdown. Everything is added between BeginInit and
		/// EndInit on the command manager.
		/// </summary>
		public void AddContextCommands()
		{
			if (_host == null)
			{
				return;
			}
	
			MenuItem editMenu = _host.GetHostMenu(PolicyDesignHostMenuItem.Edit);
			// The separator is skipped when the Edit menu is null or still empty, so the added
			// group never starts with a divider.
			AddMenuItemSeparator(editMenu);

			ToolBar hostToolBar = _host.HostToolBar;

			((ISupportInitialize)_commandManager).BeginInit();

			foreach (MenuItem item in _editMenu.MenuItems)
			{
				// InitializeComponent binds every item of _editMenu, with the "-" separator items
				// bound to _dummyCommand.
				Command command = _commandManager.GetCommand(item);
				if (command != null)
				{
					if (editMenu != null)
					{
						// A new MenuItem with the same text and shortcut is built rather than
						// reusing the one from _editMenu, so the tree's context menu is left as it
						// is.
						MenuItem menuItem = new MenuItem(item.Text, null, item.Shortcut);
						_commandManager.SetCommand(menuItem, command);			
						editMenu.MenuItems.Add(menuItem);
					}
					if (hostToolBar != null)
					{
						ToolBarButton button = new ToolBarButton();
						// Only _dummyCommand lacks an image key, so the four "-" items (indexes 2,
						// 6, 9 and 11) become toolbar separators. The other fourteen items become
						// image buttons whose tooltip is the menu text.
						if (command.SharedImageKey != null)
						{
							_commandManager.SetCommand(button, command);
							button.ImageIndex = DesignHelper.GetSmallResourceImageIndex(command.SharedImageKey);
							button.ToolTipText = item.Text;
						}
						else
						{
							_commandManager.SetCommand(button, _dummyCommand);
							button.Style = ToolBarButtonStyle.Separator;
						}
						hostToolBar.Buttons.Add(button);
					}
				}
			}			

            {
                // This whole block is skipped when the host provides no View menu, so no adapter
                // entries or dropdown are created in that case.
                MenuItem viewMenuItem = _host.GetHostMenu(PolicyDesignHostMenuItem.View);
                if (viewMenuItem != null)
                {
                    AddMenuItemSeparator(viewMenuItem);

                    MenuItem mi;
                    mi = new MenuItem(_viewExpandAll.Text);
                    _commandManager.SetCommand(mi, _viewExpandAll);
                    viewMenuItem.MenuItems.Add(mi);

                    mi = new MenuItem(_viewCollapseAll.Text);
                    _commandManager.SetCommand(mi, _viewCollapseAll);
                    viewMenuItem.MenuItems.Add(mi);

                    AddMenuItemSeparator(viewMenuItem);

                    #region View list code
                    // The dropdown button exists only when the host has a toolbar; later code
                    // checks it for null.
                    ToolBarButton viewListToolBarButton = null;
                    if (hostToolBar != null)
                    {
                        viewListToolBarButton = new ToolBarButton();
                        viewListToolBarButton.ImageIndex = DesignHelper.GetSmallResourceImageIndex("view_viewslist.bmp");
                        viewListToolBarButton.Style = ToolBarButtonStyle.DropDownButton;
                        viewListToolBarButton.DropDownMenu = new ContextMenu();
                        viewListToolBarButton.ToolTipText = ResHelper.GetString("Info.ModelViewsList");

                        // A separator goes before the dropdown only when the toolbar already holds
                        // buttons.
                        AddToolBarSeparator(hostToolBar);
                        hostToolBar.Buttons.Add(viewListToolBarButton);
                    }

                    // Only PolicyViewAdapterCommand instances, added by
                    // LoadPolicyViewAdapterCommands, are picked out. The fixed edit and view
                    // commands are passed over.
                    foreach (Command c in _commandManager.Commands)
                    {
                        PolicyViewAdapterCommand policyViewCommand = c as PolicyViewAdapterCommand;
                        if (policyViewCommand != null)
                        {
                            MenuItem menuItem = new MenuItem(policyViewCommand.PolicyViewAdapter.ToString());
                            _commandManager.SetCommand(menuItem, policyViewCommand);
                            if (viewMenuItem != null)
                            {
                                viewMenuItem.MenuItems.Add(menuItem);
                            }
                            if (viewListToolBarButton != null)
                            {
                                // The dropdown needs its own MenuItem because the one built above
                                // has already gone into the View menu. Both items are bound to the
                                // same command.
                                MenuItem viewListMenuItem = new MenuItem(menuItem.Text);
                                _commandManager.SetCommand(viewListMenuItem, policyViewCommand);
                                viewListToolBarButton.DropDownMenu.MenuItems.Add(viewListMenuItem);
                                // The button itself is bound to the first adapter command met in
                                // the loop. Later adapters only add entries to its dropdown.
                                if (_commandManager.GetCommand(viewListToolBarButton) == null)
                                {
                                    _commandManager.SetCommand(viewListToolBarButton, policyViewCommand);
                                }
                            }
                        }
                    }
                    #endregion
                }
            }

            ((ISupportInitialize)_commandManager).EndInit();	
		}

		public CommandManager GetContextCommandManager()
		{
			return _commandManager;
		}
	
		#endregion

		private void HandlePolicyDocumentChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The property grid follows the tree. The selection is unwrapped first, and if unwrapping
		/// yields null while the tree still has a selection, the raw tree instance is shown
		/// instead. Any exception is shown as an error dialog, so it does not leave the event
		/// handler.
		/// </summary>
		private void _policyTree_SelectionChanged(object sender, EventArgs e)
		{
			try
			{
				object realInstance = GetRealSelectedInstance();
				_modelProps.SelectedObject = realInstance;
				if (realInstance != null)
				{
					Context.GetTypeInfo(_modelProps.SelectedObject);
				}
				else if (_policyTree.SelectedInstance != null)
				{
					_modelProps.SelectedObject = _policyTree.SelectedInstance;
				}
			}
			catch (Exception ex)
			{
				DesignHelper.ShowError(ex.Message, ex, this);
			}
		}
		#region Helpers

		/// <summary>
		/// Nothing is added to a null or empty toolbar, so the toolbar never starts with a
		/// separator. The separator is bound to _dummyCommand, like the designer's separators.
		/// </summary>
		private void AddToolBarSeparator(ToolBar toolbar)
		{
			if (toolbar == null || toolbar.Buttons.Count == 0)
			{
				return;
			}
			ToolBarButton sep = new ToolBarButton();
			sep.Style = ToolBarButtonStyle.Separator;
			_commandManager.SetCommand(sep, _dummyCommand);
			toolbar.Buttons.Add(sep);
		}

		/// <summary>
		/// Like AddToolBarSeparator: no leading divider in an empty menu, and the new item is bound
		/// to _dummyCommand.
		/// </summary>
		private void AddMenuItemSeparator(MenuItem parentItem)
		{
			if (parentItem == null || parentItem.MenuItems.Count == 0)
			{
				return;
			}
			MenuItem sep = new MenuItem("-");
			_commandManager.SetCommand(sep, _dummyCommand);
			parentItem.MenuItems.Add(sep);
		}


		/// <summary>
		/// Exceptions from command execution are shown to the user and then flagged as handled.
		/// </summary>
		private void _commandManager_ExecuteException(object sender, ExecuteExceptionEventArgs e)
		{
			DesignHelper.ShowError(e.Exception);
			e.Handled = true;
		}

		#endregion

		#region Command Implementations
		#region Edit
		/// <summary>
		/// Every handler and the state refresh read the selection through this, so they all act on
		/// the unwrapped model object rather than on the tree's wrapper.
		/// </summary>
		private object GetRealSelectedInstance()
		{
			return DesignHelper.GetRealObservedInstance(_policyTree.SelectedInstance);
		}

		/// <summary>
		/// Nothing changes when the helper returns null. The new object's Id is generated to be
		/// unique within the target collection and is based on the type's display name. The undo
		/// label is set just before the collection is modified, the same order every edit handler
		/// here follows.
		/// </summary>
		private void AddNewNamedObject(Type objectType, NamedObjectCollectionBase collection)
		{
			NamedObjectBase newObject = DesignHelper.CreateNewNamedObject(this, objectType);
			if (newObject == null)
			{
				return;
			}

			newObject.Id = DesignHelper.GenerateUniqueNamedObjectId(collection, DesignHelper.GetTypeDisplayName(objectType));
			PolicyDocument.UndoEngine.NextChangeLabel = ResHelper.GetString("Info.NewObject", DesignHelper.GetTypeDisplayName(objectType));
			collection.Add(newObject);
		}

		/// <summary>
		/// The Get*ForRule helpers share one fallback order. First comes the selection when it has
		/// the right type, then the first item of the policy's collection. Last comes a new object
		/// with a unique Id, which is not added to the collection. For example, with a Role
		/// selected and no actions defined, GetActionForRule returns a fresh unattached Action and
		/// GetRoleForRule returns the selected Role.
		/// </summary>
		private QuabeTro.Constable.Model.Property GetPropertyForRule(object selectedInstance)
		{
			if (selectedInstance is QuabeTro.Constable.Model.Property)
			{
				return (QuabeTro.Constable.Model.Property)selectedInstance;
			}
			if (PolicyDocument.Policy.Properties.Count > 0)
			{
				return PolicyDocument.Policy.Properties[0];
			}
			return new QuabeTro.Constable.Model.Property(DesignHelper.GenerateUniqueNamedObjectId(PolicyDocument.Policy.Properties));
		}

		private QuabeTro.Constable.Model.Action GetActionForRule(object selectedInstance)
		{
			if (selectedInstance is QuabeTro.Constable.Model.Action)
			{
				return (QuabeTro.Constable.Model.Action)selectedInstance;
			}
			if (PolicyDocument.Policy.Actions.Count > 0)
			{
				return PolicyDocument.Policy.Actions[0];
			}
			return new QuabeTro.Constable.Model.Action(DesignHelper.GenerateUniqueNamedObjectId(PolicyDocument.Policy.Actions));
		}

		private QuabeTro.Constable.Model.Role GetRoleForRule(object selectedInstance)
		{
			if (selectedInstance is QuabeTro.Constable.Model.Role)
			{
				return (QuabeTro.Constable.Model.Role)selectedInstance;
			}
			if (PolicyDocument.Policy.Roles.Count > 0)
			{
				return PolicyDocument.Policy.Roles[0];
			}
			return new QuabeTro.Constable.Model.Role(DesignHelper.GenerateUniqueNamedObjectId(PolicyDocument.Policy.Roles));
		}

		private QuabeTro.Constable.Model.State GetStateForRule(object selectedInstance)
		{
			if (selectedInstance is QuabeTro.Constable.Model.State)
			{
				return (QuabeTro.Constable.Model.State)selectedInstance;
			}
			if (PolicyDocument.Policy.States.Count > 0)
			{
				return PolicyDocument.Policy.States[0];
			}
			return new QuabeTro.Constable.Model.State(DesignHelper.GenerateUniqueNamedObjectId(PolicyDocument.Policy.States));
		}

		private void _editCut_CommandExecuted(object sender, CommandEventArgs e)
		{
			object realInstance = GetRealSelectedInstance();
			PolicyDocument.UndoEngine.NextChangeLabel = ResHelper.GetString("Info.CutObject", DesignHelper.GetTypeDisplayName(realInstance));
			AppClipboard.Cut(realInstance);
		}

		private void _editCopy_CommandExecuted(object sender, CommandEventArgs e)
		{
			AppClipboard.Copy(GetRealSelectedInstance());
		}

		/// <summary>
		/// Paste always targets the whole policy, not the selected object, and the undo label is
		/// taken from the clipboard's paste description.
		/// </summary>
		private void _editPaste_CommandExecuted(object sender, CommandEventArgs e)
		{
			PolicyDocument.UndoEngine.NextChangeLabel = ResHelper.GetString("Menu.Paste", AppClipboard.GetDescriptionForPaste());
			AppClipboard.Paste(PolicyDocument.Policy);
		}

		private void _editPasteSpecial_CommandExecuted(object sender, CommandEventArgs e)
		{

		}

		/// <summary>
		/// The object is removed from the list that owns it. When no owner list is found, nothing
		/// happens and no undo label is set. RefreshCommandState keeps Delete disabled for the
		/// policy itself and for collections.
		/// </summary>
		private void _editDelete_CommandExecuted(object sender, CommandEventArgs e)
		{
			object realInstance = GetRealSelectedInstance();
			System.Collections.IList owner = DesignHelper.GetInternalOwner(realInstance as ObjectBase);
			if (owner != null)
			{
				PolicyDocument.UndoEngine.NextChangeLabel = ResHelper.GetString("Info.DeleteObject", DesignHelper.GetTypeDisplayName(realInstance));
				owner.Remove(realInstance);
			}
		}

		/// <summary>
		/// Only selections that are lists can be cleared; anything else is left alone.
		/// </summary>
		private void _editClear_CommandExecuted(object sender, CommandEventArgs e)
		{
			object instance = GetRealSelectedInstance();
			if (instance is IList)
			{
				PolicyDocument.UndoEngine.NextChangeLabel = ResHelper.GetString("Info.ClearCollection", DesignHelper.GetTypeDisplayName(instance));
				((IList)instance).Clear();
			}
		}

		/// <summary>
		/// This throws when the selection has no cloning handler; RefreshCommandState disables
		/// Clone in exactly that case. The handler is given the selection as its template, and the
		/// dialog receives the undo engine.
		/// </summary>
		private void _editClone_CommandExecuted(object sender, CommandEventArgs e)
		{
			NamedObjectBase selectedInstance = GetRealSelectedInstance() as NamedObjectBase;
			CloningNamedObjectHandler handler = DesignHelper.GetCloningHandler(selectedInstance);
			if (handler == null)
			{
				throw new InvalidOperationException(ResHelper.GetString("Err.NoCloningHandler"));
			}
			handler.TemplateObject = selectedInstance;

			using (ClonePolicyObjectForm form = new ClonePolicyObjectForm(handler, PolicyDocument.UndoEngine))
			{
				form.ShowDialog(this);
			}
		}

		private void _editProperties_CommandExecuted(object sender, CommandEventArgs e)
		{
			_modelProps.Focus();
		}
		#endregion
		#region New

		private void _editNewRole_CommandExecuted(object sender, CommandEventArgs e)
		{
			AddNewNamedObject(typeof(QuabeTro.Constable.Model.Role), PolicyDocument.Policy.Roles);
		}

		private void _editNewState_CommandExecuted(object sender, CommandEventArgs e)
		{
			AddNewNamedObject(typeof(QuabeTro.Constable.Model.State), PolicyDocument.Policy.States);
		}

		private void _editNewAction_CommandExecuted(object sender, CommandEventArgs e)
		{
			AddNewNamedObject(typeof(QuabeTro.Constable.Model.Action), PolicyDocument.Policy.Actions);
		}

		private void _editNewProperty_CommandExecuted(object sender, CommandEventArgs e)
		{
			AddNewNamedObject(typeof(QuabeTro.Constable.Model.Property), PolicyDocument.Policy.Properties);
		}

		/// <summary>
		/// The user picks a concrete ActionRule type. That type must declare a public constructor
		/// taking (Action, Role, State, State), found here by reflection. Both State arguments get
		/// the same state. The built rule is handed to PasteRuleForm along with the policy and the
		/// undo engine.
		/// </summary>
		private void _editNewActionRule_CommandExecuted(object sender, CommandEventArgs e)
		{
			Type actionRuleType = DesignHelper.SelectType(this, typeof(ActionRule));
			if (actionRuleType == null)
			{
				return;
			}
		    object selectedInstance = GetRealSelectedInstance();
		    State state = GetStateForRule(selectedInstance);
		    ActionRule rule = (ActionRule)actionRuleType.GetConstructor(new Type[] { typeof(QuabeTro.Constable.Model.Action), typeof(Role), typeof(State), typeof(State) }).Invoke(new object[] { GetActionForRule(selectedInstance), GetRoleForRule(selectedInstance), state, state });

			using (PasteRuleForm form = new PasteRuleForm(rule, PolicyDocument.Policy, PolicyDocument.UndoEngine))
			{
				form.Text = ResHelper.GetString("Info.NewRuleDialogCaption", DesignHelper.GetTypeDisplayName(rule));
				form.ProtectedObjectLabel = "&" + DesignHelper.GetTypeDisplayName(rule.ProtectedObject);
				form.ShowDialog(this);
			}
		}

		/// <summary>
		/// Works like the action rule case, but the chosen PropertyRule type must declare a public
		/// (Property, Role, State) constructor.
		/// </summary>
		private void _editNewPropertyRule_CommandExecuted(object sender, CommandEventArgs e)
		{
			Type propertyRuleType = DesignHelper.SelectType(this, typeof(PropertyRule));
			if (propertyRuleType == null)
			{
				return;
			}
		    object selectedInstance = GetRealSelectedInstance();
			PropertyRule rule = (PropertyRule)propertyRuleType.GetConstructor(new Type[] { typeof(QuabeTro.Constable.Model.Property), typeof(Role), typeof(State) }).Invoke(new object[] { GetPropertyForRule(selectedInstance), GetRoleForRule(selectedInstance), GetStateForRule(selectedInstance) });


			using (PasteRuleForm form = new PasteRuleForm(rule, PolicyDocument.Policy, PolicyDocument.UndoEngine))
			{
				form.Text = ResHelper.GetString("Info.NewRuleDialogCaption", DesignHelper.GetTypeDisplayName(rule));
				form.ProtectedObjectLabel = "&" + DesignHelper.GetTypeDisplayName(rule.ProtectedObject);
				form.ShowDialog(this);
			}
		}

		#endregion
		#region Undo/Redo

		/// <summary>
		/// The grid is refreshed because undo can change values of the object it shows. The finally
		/// block resets the cursor even when Undo throws.
		/// </summary>
		private void _editUndo_CommandExecuted(object sender, CommandEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				PolicyDocument.UndoEngine.Undo();
				_modelProps.Refresh();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void _editRedo_CommandExecuted(object sender, CommandEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				PolicyDocument.UndoEngine.Redo();
				_modelProps.Refresh();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		#endregion
		#region View

		/// <summary>
		/// The cursor is reset in finally, so a failure during ExpandAll does not leave the wait
		/// cursor showing.
		/// </summary>
		private void _viewExpandAll_CommandExecuted(object sender, CommandEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				_policyTree.ExpandAll();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void _viewCollapseAll_CommandExecuted(object sender, CommandEventArgs e)
		{
			_policyTree.CollapseAll();
		}

		#endregion

		
		#region Command Management and State
		
		/// <summary>
		/// Enabled and Text are recomputed for every command from the current selection and
		/// document. typePart is empty when nothing is selected and is put into a label only while
		/// that command is enabled. For example, selecting a Role enables Delete with the Role's
		/// display name in its text. Selecting a non-empty roles list disables Delete, because it
		/// is an ICollection, and enables Clear. The tree is set to ManuallyFlushedUpdates in
		/// InitializeComponent, and its updates are flushed at the end of each refresh pass.
		/// </summary>
		private void _commandManager_RefreshCommandState(object sender, EventArgs e)
		{
			if (_host == null)
			{
				return;
			}
			object selectedInstance = GetRealSelectedInstance();
			PolicyDocument document = PolicyDocument;
			AuthorizationPolicy policy = null;
			if (document != null)
			{
				policy = document.Policy;
			}

			string typePart = selectedInstance == null ? "" : DesignHelper.GetTypeDisplayName(selectedInstance);

			// Enabled states
			_editDelete.Enabled = (selectedInstance != null) && !(selectedInstance is AuthorizationPolicy) && !(selectedInstance is ICollection);
			_editDelete.Text = ResHelper.GetString("Menu.Edit.Delete", _editDelete.Enabled ? typePart : "");

			_editClear.Enabled = selectedInstance is IList && ((IList)selectedInstance).Count > 0;
			_editClear.Text = ResHelper.GetString("Menu.Edit.Clear", _editClear.Enabled ? typePart : "");

			_editUndo.Enabled = document != null && document.UndoEngine.CanUndo;
			_editUndo.Text = ResHelper.GetString("Menu.Undo", _editUndo.Enabled ? document.UndoEngine.UndoLabel : "");

			// Besides the undo engine's CanRedo, Redo also needs its Visible flag to be set.
			_editRedo.Enabled = _editRedo.Visible && document != null && document.UndoEngine.CanRedo;
			_editRedo.Text = ResHelper.GetString("Menu.Redo", _editRedo.Enabled ? document.UndoEngine.RedoLabel : "");

			_editCut.Enabled = AppClipboard.CanCut(selectedInstance);
			_editCut.Text = ResHelper.GetString("Menu.Cut", _editCut.Enabled ? typePart : "");
			
			_editCopy.Enabled = AppClipboard.CanCopy(selectedInstance);
			_editCopy.Text = ResHelper.GetString("Menu.Copy", _editCopy.Enabled ? typePart : "");
			
			bool needsWizard = false;
			// CanPaste sets needsWizard through ref; when it is true, the Paste text gets "..."
			// appended.
			_editPaste.Enabled = (policy != null) && AppClipboard.CanPaste(policy, ref needsWizard);
			_editPaste.Text = ResHelper.GetString("Menu.Paste", AppClipboard.GetDescriptionForPaste()) + (needsWizard ? "..." : "");

			_editNewAction.Enabled = (policy != null);
			_editNewProperty.Enabled = (policy != null);
			_editNewRole.Enabled = (policy != null);
			_editNewState.Enabled = (policy != null);

			_editNewActionRule.Enabled = (policy != null);
			_editNewPropertyRule.Enabled = (policy != null);

			_editClone.Enabled = (DesignHelper.GetCloningHandler(selectedInstance) != null);
			_editClone.Text = ResHelper.GetString("Menu.Clone", _editClone.Enabled ? typePart : "");

			_editProperties.Enabled = (selectedInstance != null);

			_viewExpandAll.Enabled = !_policyTree.IsEmpty;
			_viewCollapseAll.Enabled = !_policyTree.IsEmpty;

			_policyTree.FlushUpdates();
		}

		#endregion
		#endregion

		#region Policy Views

		/// <summary>
		/// Called from the constructor after InitializeComponent, so _commandManager already holds
		/// the designer's commands. The adapter commands are added after them in discovery order,
		/// and that order decides which one is "first".
		/// </summary>
		private void LoadPolicyViewAdapterCommands()
		{
			foreach (PolicyViewAdapter adapter in GetAvailablePolicyViewAdapters())
			{
				PolicyViewAdapterCommand command = new PolicyViewAdapterCommand(components, adapter);
				command.CommandExecuted += new CommandEventHandler(HandlePolicyViewAdapterCommandExecuted);
				_commandManager.Commands.Add(command);
			}
		}

		/// <summary>
		/// Public creatable PolicyViewAdapter types are taken from non-system assemblies and each
		/// one is created with its parameterless constructor. A type that fails to construct is
		/// traced and skipped, so one bad adapter does not stop the others.
		/// </summary>
		private ICollection GetAvailablePolicyViewAdapters()
		{
			Type[] types = Context.GetAvailableTypes(typeof(PolicyViewAdapter), new Context.AssemblyFilterDelegate(Context.IsNonSystemAssemblyFilter), new Context.TypeFilterDelegate(IsFeasiblePolicyViewAdapterType));
			ArrayList adapters = new ArrayList();
			foreach (Type type in types)
			{
				try
				{
					PolicyViewAdapter adapter = Activator.CreateInstance(type) as PolicyViewAdapter;
					adapters.Add(adapter);
				}
				catch (Exception ex)
				{
					TraceHelper.TraceError(ex.ToString());
				}
			}
			return adapters;
		}

		/// <summary>
		/// Simulation adapters are left out of this model view.
		/// </summary>
		private bool IsFeasiblePolicyViewAdapterType(Assembly assembly, Type baseType, Type currentType)
		{
			return Context.IsPublicCreatableTypeFilter(assembly, baseType, currentType)
				&& typeof(PolicyViewAdapter).IsAssignableFrom(currentType)
				&& !typeof(PolicySimulationViewAdapter).IsAssignableFrom(currentType);
		}

		private PolicyViewAdapterCommand GetCheckedPolicyViewAdapterCommand()
		{
			foreach (Command c in _commandManager.Commands)
			{
				PolicyViewAdapterCommand policyViewCommand = c as PolicyViewAdapterCommand;
				if (policyViewCommand != null && policyViewCommand.Checked)
				{
					return policyViewCommand;
				}
			}
			return null;
		}

		private PolicyViewAdapterCommand GetFirstPolicyViewAdapterCommand()
		{
			foreach (Command c in _commandManager.Commands)
			{
				PolicyViewAdapterCommand policyViewCommand = c as PolicyViewAdapterCommand;
				if (policyViewCommand != null)
				{
					return policyViewCommand;
				}
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Only one adapter command is checked at a time. All adapter commands are first unchecked
		/// and detached from RefreshAllViews, then the chosen one is checked and subscribed. As a
		/// result, only the active adapter can trigger tree refreshes. Detaching a handler that was
		/// never attached does nothing.
		/// </summary>
		private void HandlePolicyViewAdapterCommandExecuted(object sender, CommandEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Uncheck all commands first. We only have one checked command at a time
				foreach (Command c in _commandManager.Commands)
				{
					PolicyViewAdapterCommand policyViewCommand = c as PolicyViewAdapterCommand;
					if (policyViewCommand != null)
					{
						policyViewCommand.Checked = false;
						policyViewCommand.PolicyViewAdapter.RefreshAllViews -= new EventHandler(HandleRefreshAllViews);
					}
				}

				{
					PolicyViewAdapterCommand command = e.Command as PolicyViewAdapterCommand;
					command.Checked = true;
					command.PolicyViewAdapter.RefreshAllViews += new EventHandler(HandleRefreshAllViews);
					// The adapter gets the current policy, or null when no document is loaded. The
					// PolicyDocument setter later exchanges this same Policy in place.
					command.PolicyViewAdapter.Policy = this.PolicyDocument != null ? this.PolicyDocument.Policy : null;
					_policyTree.RootInstance = command.PolicyViewAdapter;
					if (_policyTree.RootEntry != null)
					{
						_policyTree.RootEntry.Expand();
					}
				}
			}
			catch (Exception ex)
			{
				DesignHelper.ShowError(ex.Message, ex, this);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		public override void Refresh()
		{
			base.Refresh();
		}

		/// <summary>
		/// Raised only by the active adapter, as subscribed in
		/// HandlePolicyViewAdapterCommandExecuted.
		/// </summary>
		private void HandleRefreshAllViews(object sender, EventArgs e)
		{
			_policyTree.Refresh();
		}
	}
}
