/*
 * Runs one top-level window per authorization policy document. Each window shows tabs for context
 * controls and loads extensions, both found by reflection, and lends its menus, toolbar, status
 * bar and command manager to them. Load adds the window to a static list of open windows and then
 * runs startup: a default document if none is set, toolbar images, extensions, then tabs, and only
 * after all of that the command-state refresh. Assigning PolicyDocument moves the change
 * subscription and hands the document to the active tab control and to every extension. Commands
 * that replace or close a document first ask the user to save or discard changes, and Exit checks
 * every open window.
 */
namespace QuabeTro.Constable.Design.Forms 
{
	using System;
	using System.Collections;                                                  
	using System.ComponentModel;                                               
	using System.Drawing;                                                                                                          
	using System.Windows.Forms;                                                
	using System.Reflection;
	using QuabeTro;
	using QuabeTro.ComponentModel;
	using QuabeTro.Constable;
	using QuabeTro.Windows.Forms;
	using QuabeTro.Windows.Forms.CommandManagement;
	using QuabeTro.Design;
	using QuabeTro.Design.Persistence;
	using QuabeTro.Constable.Design;                                                   
	using QuabeTro.Constable.Design.Persistence;	
	/// <summary>
	/// Acts as the IPolicyDesignHost that extensions and context controls receive, so what they add
	/// to the menus or toolbar lives on this window.
	/// </summary>
	public class PolicyDesignForm : System.Windows.Forms.Form, IPolicyDesignHost
	{
		/// <summary>
		/// Only builds the controls here; the document, extensions and tabs are set up later by the
		/// Load handler.
		/// </summary>
		public PolicyDesignForm()
		{
			InitializeComponent();
		}

		#region Important overrides

		/// <summary>
		/// The components container owns the commands, the timer and the layout restorer, because
		/// they were constructed with it in InitializeComponent.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) ) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		private System.Windows.Forms.MainMenu _mainMenu;
		private System.Windows.Forms.StatusBar _statusBar;
		private System.Windows.Forms.ToolBar _mainToolbar;
		private System.Windows.Forms.TabControl _tabs;
		private System.Windows.Forms.MenuItem _menuView;
		private System.Windows.Forms.StatusBarPanel _viewPanel;
		private System.Windows.Forms.StatusBarPanel _typeInfoPanel;
		private QuabeTro.Windows.Forms.CommandManagement.CommandManager _commandManager;
		private QuabeTro.Windows.Forms.CommandManagement.Command _fileOpen;
		private QuabeTro.Windows.Forms.CommandManagement.Command _viewRefresh;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private QuabeTro.Windows.Forms.CommandManagement.Command _fileNew;
		private QuabeTro.Windows.Forms.CommandManagement.Command _fileSave;
		private QuabeTro.Windows.Forms.CommandManagement.Command _fileSaveAs;
		private QuabeTro.Windows.Forms.CommandManagement.Command _fileClose;
		private QuabeTro.Windows.Forms.CommandManagement.Command _fileExit;
		private System.Windows.Forms.MenuItem menuItem26;
		private System.Windows.Forms.MenuItem menuItem27;
		private System.Windows.Forms.MenuItem menuItem29;
		private System.Windows.Forms.MenuItem menuItem30;
		private System.Windows.Forms.MenuItem _menuRecentFiles;
		private System.Windows.Forms.MenuItem menuItem33;
		private System.Windows.Forms.MenuItem _menuFile;
		private System.Windows.Forms.ToolBarButton _buttonFileNew;
		private System.Windows.Forms.ToolBarButton _buttonFileOpen;
		private System.Windows.Forms.ToolBarButton _buttonFileSave;
		private System.Windows.Forms.MenuItem _menuFileNew;
		private System.Windows.Forms.MenuItem _menuFileOpen;
		private System.Windows.Forms.MenuItem _menuFileSave;
		private System.Windows.Forms.MenuItem _menuViewRefresh;
		private System.Windows.Forms.Timer _startup;
		/// <summary>
		/// Extension instances created by LoadExtensions; each one gets every new document from the
		/// PolicyDocument setter and is shut down in OnClosed.
		/// </summary>
		private System.Collections.ArrayList _extensions = new System.Collections.ArrayList();
		/// <summary>
		/// Context of the currently selected tab; it is null until the first tab selection and is
		/// reset whenever InitializeControlContexts rebuilds the tabs.
		/// </summary>
		private PolicyDesignForm.ControlContext _currentControlContext;
		/// <summary>
		/// Cached by the Host property on first use.
		/// </summary>
		private QuabeTro.Design.IDesignApplicationHost _host;
		private QuabeTro.Windows.Forms.CommandManagement.Command _toolsClonePolicy;
		private System.Windows.Forms.MenuItem menuItem3;
		/// <summary>
		/// Backing field for PolicyDocument; assign through the property so the change-event
		/// subscription stays with the current document.
		/// </summary>
		private QuabeTro.Constable.Design.Persistence.PolicyDocument _document;
		private QuabeTro.Windows.Forms.CommandManagement.Command _fileClearRecentFileList;
		/// <summary>
		/// When true, the next File menu popup rebuilds the Recent Files submenu; loads, saves and
		/// clearing the list set it again.
		/// </summary>
		private bool _recentListPopulationRequired = true;
		private QuabeTro.Windows.Forms.CommandManagement.Command _windowNewWindow;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem _menuWindow;
		private System.Windows.Forms.MenuItem _menuFileExit;
		private QuabeTro.Windows.Forms.CommandManagement.Command _helpAbout;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem _menuEdit;
		private System.Windows.Forms.MenuItem _menuTools;
		private System.Windows.Forms.MenuItem _menuHelp;
		private QuabeTro.Windows.Forms.ControlLayoutRestorer _layout;
		/// <summary>
		/// Starts true so RefreshCommandState does nothing until startup has finished; it stays
		/// true if startup throws.
		/// </summary>
		private bool _refreshCommandStateDisabled = true;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem4;
		private QuabeTro.Windows.Forms.CommandManagement.Command _helpHomepage;
		private QuabeTro.Windows.Forms.CommandManagement.Command _helpOnlineSupport;
		/// <summary>
		/// Static list of every loaded window, in load order. The Window menu, F6 cycling and the
		/// Exit prompt all read it, and when it becomes empty the application exits.
		/// </summary>
		private static ArrayList _loadedForms = new ArrayList();
		private System.ComponentModel.IContainer components;
		#region Windows Form Designer generated code
		/// <summary>
		/// SetCommand binds each menu item and toolbar button to a Command, so both share the
		/// command's enabled state and its CommandExecuted handler. The Recent Files submenu starts
		/// empty and is filled when the File menu pops up.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PolicyDesignForm));
			this._mainMenu = new System.Windows.Forms.MainMenu();
			this._menuFile = new System.Windows.Forms.MenuItem();
			this._menuFileNew = new System.Windows.Forms.MenuItem();
			this._menuFileOpen = new System.Windows.Forms.MenuItem();
			this.menuItem26 = new System.Windows.Forms.MenuItem();
			this.menuItem27 = new System.Windows.Forms.MenuItem();
			this._menuFileSave = new System.Windows.Forms.MenuItem();
			this.menuItem29 = new System.Windows.Forms.MenuItem();
			this.menuItem33 = new System.Windows.Forms.MenuItem();
			this._menuRecentFiles = new System.Windows.Forms.MenuItem();
			this.menuItem30 = new System.Windows.Forms.MenuItem();
			this._menuFileExit = new System.Windows.Forms.MenuItem();
			this._menuEdit = new System.Windows.Forms.MenuItem();
			this._menuView = new System.Windows.Forms.MenuItem();
			this._menuViewRefresh = new System.Windows.Forms.MenuItem();
			this._menuTools = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this._menuWindow = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this._menuHelp = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this._statusBar = new System.Windows.Forms.StatusBar();
			this._viewPanel = new System.Windows.Forms.StatusBarPanel();
			this._typeInfoPanel = new System.Windows.Forms.StatusBarPanel();
			this._mainToolbar = new System.Windows.Forms.ToolBar();
			this._buttonFileNew = new System.Windows.Forms.ToolBarButton();
			this._buttonFileOpen = new System.Windows.Forms.ToolBarButton();
			this._buttonFileSave = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this._tabs = new System.Windows.Forms.TabControl();
			this._commandManager = new QuabeTro.Windows.Forms.CommandManagement.CommandManager();
			this._fileNew = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._fileOpen = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._fileClose = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._fileSave = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._fileSaveAs = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._fileExit = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._viewRefresh = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._toolsClonePolicy = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._windowNewWindow = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._helpAbout = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._fileClearRecentFileList = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._startup = new System.Windows.Forms.Timer(this.components);
			this._layout = new QuabeTro.Windows.Forms.ControlLayoutRestorer(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this._helpHomepage = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			this._helpOnlineSupport = new QuabeTro.Windows.Forms.CommandManagement.Command(this.components);
			((System.ComponentModel.ISupportInitialize)(this._viewPanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._typeInfoPanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._layout)).BeginInit();
			this.SuspendLayout();
			// 
			// _mainMenu
			// 
			this._mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this._menuFile,
																					  this._menuEdit,
																					  this._menuView,
																					  this._menuTools,
																					  this._menuWindow,
																					  this._menuHelp});
			// 
			// _menuFile
			// 
			this._menuFile.Index = 0;
			this._menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this._menuFileNew,
																					  this._menuFileOpen,
																					  this.menuItem26,
																					  this.menuItem27,
																					  this._menuFileSave,
																					  this.menuItem29,
																					  this.menuItem33,
																					  this._menuRecentFiles,
																					  this.menuItem30,
																					  this._menuFileExit});
			this._menuFile.Text = "&File";
			this._menuFile.Popup += new System.EventHandler(this._menuFile_Popup);
			// 
			// _menuFileNew
			// 
			this._commandManager.SetCommand(this._menuFileNew, this._fileNew);
			this._menuFileNew.Index = 0;
			this._menuFileNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this._menuFileNew.Text = "&New";
			// 
			// _menuFileOpen
			// 
			this._commandManager.SetCommand(this._menuFileOpen, this._fileOpen);
			this._menuFileOpen.Index = 1;
			this._menuFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this._menuFileOpen.Text = "&Open...";
			// 
			// menuItem26
			// 
			this._commandManager.SetCommand(this.menuItem26, this._fileClose);
			this.menuItem26.Index = 2;
			this.menuItem26.Text = "&Close";
			// 
			// menuItem27
			// 
			this.menuItem27.Index = 3;
			this.menuItem27.Text = "-";
			// 
			// _menuFileSave
			// 
			this._commandManager.SetCommand(this._menuFileSave, this._fileSave);
			this._menuFileSave.Index = 4;
			this._menuFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this._menuFileSave.Text = "&Save";
			// 
			// menuItem29
			// 
			this._commandManager.SetCommand(this.menuItem29, this._fileSaveAs);
			this.menuItem29.Index = 5;
			this.menuItem29.Text = "Save &As...";
			// 
			// menuItem33
			// 
			this.menuItem33.Index = 6;
			this.menuItem33.Text = "-";
			// 
			// _menuRecentFiles
			// 
			this._menuRecentFiles.Index = 7;
			this._menuRecentFiles.Text = "Recent &Files";
			// 
			// menuItem30
			// 
			this.menuItem30.Index = 8;
			this.menuItem30.Text = "-";
			// 
			// _menuFileExit
			// 
			this._commandManager.SetCommand(this._menuFileExit, this._fileExit);
			this._menuFileExit.Index = 9;
			this._menuFileExit.Text = "E&xit";
			// 
			// _menuEdit
			// 
			this._menuEdit.Index = 1;
			this._menuEdit.Text = "&Edit";
			// 
			// _menuView
			// 
			this._menuView.Index = 2;
			this._menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this._menuViewRefresh});
			this._menuView.Text = "&View";
			// 
			// _menuViewRefresh
			// 
			this._commandManager.SetCommand(this._menuViewRefresh, this._viewRefresh);
			this._menuViewRefresh.Index = 0;
			this._menuViewRefresh.Shortcut = System.Windows.Forms.Shortcut.F5;
			this._menuViewRefresh.Text = "&Refresh";
			// 
			// _menuTools
			// 
			this._menuTools.Index = 3;
			this._menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem3});
			this._menuTools.Text = "&Tools";
			// 
			// menuItem3
			// 
			this._commandManager.SetCommand(this.menuItem3, this._toolsClonePolicy);
			this.menuItem3.Index = 0;
			this.menuItem3.Text = "Clone &Policy...";
			// 
			// _menuWindow
			// 
			this._menuWindow.Index = 4;
			this._menuWindow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItem14,
																						this.menuItem15});
			this._menuWindow.Text = "&Window";
			this._menuWindow.Popup += new System.EventHandler(this._menuWindow_Popup);
			// 
			// menuItem14
			// 
			this._commandManager.SetCommand(this.menuItem14, this._windowNewWindow);
			this.menuItem14.Index = 0;
			this.menuItem14.Text = "&New Window";
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 1;
			this.menuItem15.Text = "-";
			// 
			// _menuHelp
			// 
			this._menuHelp.Index = 5;
			this._menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem1,
																					   this.menuItem2,
																					   this.menuItem4,
																					   this.menuItem5});
			this._menuHelp.Text = "&Help";
			// 
			// menuItem5
			// 
			this._commandManager.SetCommand(this.menuItem5, this._helpAbout);
			this.menuItem5.Index = 3;
			this.menuItem5.Text = "&About...";
			// 
			// _statusBar
			// 
			this._statusBar.Location = new System.Drawing.Point(0, 567);
			this._statusBar.Name = "_statusBar";
			this._statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this._viewPanel,
																						  this._typeInfoPanel});
			this._statusBar.ShowPanels = true;
			this._statusBar.Size = new System.Drawing.Size(868, 22);
			this._statusBar.TabIndex = 0;
			// 
			// _viewPanel
			// 
			this._viewPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this._viewPanel.Width = 10;
			// 
			// _typeInfoPanel
			// 
			this._typeInfoPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this._typeInfoPanel.Width = 10;
			// 
			// _mainToolbar
			// 
			this._mainToolbar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this._mainToolbar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							 this._buttonFileNew,
																							 this._buttonFileOpen,
																							 this._buttonFileSave,
																							 this.toolBarButton2});
			this._mainToolbar.ButtonSize = new System.Drawing.Size(16, 16);
			this._mainToolbar.DropDownArrows = true;
			this._mainToolbar.Location = new System.Drawing.Point(0, 0);
			this._mainToolbar.Name = "_mainToolbar";
			this._mainToolbar.ShowToolTips = true;
			this._mainToolbar.Size = new System.Drawing.Size(868, 28);
			this._mainToolbar.TabIndex = 1;
			// 
			// _buttonFileNew
			// 
			this._commandManager.SetCommand(this._buttonFileNew, this._fileNew);
			// 
			// _buttonFileOpen
			// 
			this._commandManager.SetCommand(this._buttonFileOpen, this._fileOpen);
			// 
			// _buttonFileSave
			// 
			this._commandManager.SetCommand(this._buttonFileSave, this._fileSave);
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// _tabs
			// 
			this._tabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tabs.HotTrack = true;
			this._tabs.Location = new System.Drawing.Point(0, 28);
			this._tabs.Name = "_tabs";
			this._tabs.SelectedIndex = 0;
			this._tabs.ShowToolTips = true;
			this._tabs.Size = new System.Drawing.Size(868, 539);
			this._tabs.TabIndex = 0;
			this._tabs.TabStop = false;
			this._tabs.SelectedIndexChanged += new System.EventHandler(this._tabs_SelectedIndexChanged);
			// 
			// _commandManager
			// 
			this._commandManager.Commands.AddRange(new QuabeTro.Windows.Forms.CommandManagement.Command[] {
																											  this._fileNew,
																											  this._fileOpen,
																											  this._fileClose,
																											  this._fileSave,
																											  this._fileSaveAs,
																											  this._fileExit,
																											  this._viewRefresh,
																											  this._toolsClonePolicy,
																											  this._windowNewWindow,
																											  this._helpAbout,
																											  this._fileClearRecentFileList,
																											  this._helpHomepage,
																											  this._helpOnlineSupport});
			this._commandManager.ExecuteException += new QuabeTro.Windows.Forms.CommandManagement.ExecuteExceptionEventHandler(this._commandManager_ExecuteException);
			this._commandManager.RefreshCommandState += new System.EventHandler(this._commandManager_RefreshCommandState);
			// 
			// _fileNew
			// 
			this._fileNew.Name = "_fileNew";
			this._fileNew.SharedImageKey = null;
			this._fileNew.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._fileNew_CommandExecuted);
			// 
			// _fileOpen
			// 
			this._fileOpen.Name = "_fileOpen";
			this._fileOpen.SharedImageKey = null;
			this._fileOpen.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._fileOpen_CommandExecuted);
			// 
			// _fileClose
			// 
			this._fileClose.Name = "_fileClose";
			this._fileClose.SharedImageKey = null;
			this._fileClose.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._fileClose_CommandExecuted);
			// 
			// _fileSave
			// 
			this._fileSave.Name = "_fileSave";
			this._fileSave.SharedImageKey = null;
			this._fileSave.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._fileSave_CommandExecuted);
			// 
			// _fileSaveAs
			// 
			this._fileSaveAs.Name = "_fileSaveAs";
			this._fileSaveAs.SharedImageKey = null;
			this._fileSaveAs.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._fileSaveAs_CommandExecuted);
			// 
			// _fileExit
			// 
			this._fileExit.Name = "_fileExit";
			this._fileExit.SharedImageKey = null;
			this._fileExit.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._fileExit_CommandExecuted);
			// 
			// _viewRefresh
			// 
			this._viewRefresh.GroupName = "model";
			this._viewRefresh.Name = "_viewRefresh";
			this._viewRefresh.SharedImageKey = null;
			this._viewRefresh.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._viewRefresh_CommandExecuted);
			// 
			// _toolsClonePolicy
			// 
			this._toolsClonePolicy.Name = "_toolsClonePolicy";
			this._toolsClonePolicy.SharedImageKey = null;
			this._toolsClonePolicy.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._toolsClonePolicy_CommandExecuted);
			// 
			// _windowNewWindow
			// 
			this._windowNewWindow.Name = "_windowNewWindow";
			this._windowNewWindow.SharedImageKey = null;
			this._windowNewWindow.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._windowNewWindow_CommandExecuted);
			// 
			// _helpAbout
			// 
			this._helpAbout.Name = "_helpAbout";
			this._helpAbout.SharedImageKey = null;
			this._helpAbout.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._helpAbout_CommandExecuted);
			// 
			// _fileClearRecentFileList
			// 
			this._fileClearRecentFileList.Name = "_fileClearRecentFileList";
			this._fileClearRecentFileList.SharedImageKey = null;
			this._fileClearRecentFileList.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._fileClearRecentFileList_CommandExecuted);
			// 
			// _startup
			// 
			this._startup.Tick += new System.EventHandler(this._startup_Tick);
			// 
			// menuItem1
			// 
			this._commandManager.SetCommand(this.menuItem1, this._helpHomepage);
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "&Homepage";
			// 
			// menuItem2
			// 
			this._commandManager.SetCommand(this.menuItem2, this._helpOnlineSupport);
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "&Online Support";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// _helpHomepage
			// 
			this._helpHomepage.Name = "_helpHomepage";
			this._helpHomepage.SharedImageKey = null;
			this._helpHomepage.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._helpHomepage_CommandExecuted);
			// 
			// _helpOnlineSupport
			// 
			this._helpOnlineSupport.Name = "_helpOnlineSupport";
			this._helpOnlineSupport.SharedImageKey = null;
			this._helpOnlineSupport.CommandExecuted += new QuabeTro.Windows.Forms.CommandManagement.CommandEventHandler(this._helpOnlineSupport_CommandExecuted);
			// 
			// PolicyDesignForm
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(868, 589);
			this.Controls.Add(this._tabs);
			this.Controls.Add(this._mainToolbar);
			this.Controls.Add(this._statusBar);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Menu = this._mainMenu;
			this.MinimumSize = new System.Drawing.Size(712, 200);
			this.Name = "PolicyDesignForm";
			this._layout.SetRestoreLayout(this, true);
			this.Text = "PolicyDesignForm";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PolicyDesignForm_KeyDown);
			this.Load += new System.EventHandler(this.PolicyDesignForm_Load);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.PolicyDesignForm_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.PolicyDesignForm_DragEnter);
			((System.ComponentModel.ISupportInitialize)(this._viewPanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._typeInfoPanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._commandManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._layout)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void PolicyDesignForm_Load(object sender, System.EventArgs e)
		{
			// Important to register this instance before this.Show() is called otherwise
			// busted assemblies activated from this form will not find it in the list.
			_loadedForms.Add(this);
			// Startup runs synchronously inside Load; the timer is passed as sender, but the
			// handler does not use it.
			_startup_Tick(_startup, EventArgs.Empty);
		}        

		/// <summary>
		/// Startup steps, in order: register built-in extensions, make sure a document exists, set
		/// up toolbar images, load extensions, build tabs, set the caption, then enable
		/// command-state refresh.
		/// </summary>
		private void _startup_Tick(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// Lets the wait cursor and any pending painting appear before the slower
				// reflection work below starts.
				Application.DoEvents();

				DesignHelper.RegisterIntrinsicExtensions();

				// Keeps a document that was assigned before Load; otherwise a default one is
				// created so the extensions and tabs below receive a document.
				if (this.PolicyDocument == null)
				{
					this.PolicyDocument = DesignHelper.CreateDefaultPolicyDocument();
				}

				// Must do this since main form is the first to be loaded.
				_mainToolbar.ImageList = Context.SmallImageList;
				// Extensions load before the tabs, so menu items they add already exist when the
				// tab handler disables top-level menus that have no items.
				LoadImagesAndSetupStaticToolbarCommands();
				LoadExtensions();
				InitializeControlContexts();

				RefreshCaption();	// Needs to happen after PolicyDocument is set and Context.WorkingDirectory is initialized

				// Refresh is enabled only once every step above has succeeded; after an exception
				// it stays disabled for this window.
				_refreshCommandStateDisabled = false;
			}
			catch (Exception exception)
			{
				DesignHelper.ShowError(exception.Message, exception, this);
			}
			finally
			{
				// Runs in finally, so the splash stop is scheduled and the cursor restored even
				// when startup failed.
				SplashForm.ScheduleStop(1100);
				Cursor.Current = Cursors.Default;
			}
		}

		#region Remote App Open

		/// <summary>
		/// Stores the arguments in a static slot under a lock on the type; a later call replaces
		/// earlier arguments not yet consumed, and a null array is ignored. RefreshCommandState on
		/// any window takes them out and opens only the first element.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static void RegisterRemoteOpenRequest(string[] args)
		{
			if (args == null) return;

			lock (typeof(PolicyDesignForm))
			{
				_remoteOpenArgs = args;
			}		
		}

		/// <summary>
		/// Written by RegisterRemoteOpenRequest and read-and-cleared in
		/// _commandManager_RefreshCommandState, always under the same lock.
		/// </summary>
		private static string[] _remoteOpenArgs;

		#endregion

		#region Loaded Forms

		/// <summary>
		/// This method is used by extensions to get a list of opened windows.
		/// </summary>
		/// <returns>An array of <see cref="PolicyDesignForm"/> objects.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static PolicyDesignForm[] GetActiveForms()
		{
			// Copies into a new typed array, so callers can iterate it while windows open or
			// close.
			PolicyDesignForm[] result = (PolicyDesignForm[])Array.CreateInstance(typeof(PolicyDesignForm), _loadedForms.Count);
			_loadedForms.CopyTo(result);
			return result;
		}

		#endregion

		/// <summary>
		/// Uses the shared Context.DesignHost when one is set; otherwise creates a
		/// DefaultApplicationHost and publishes it, so later windows pick up the same host.
		/// </summary>
		private QuabeTro.Design.IDesignApplicationHost Host
		{
			get
			{
				if (_host == null)
				{
					_host = QuabeTro.Design.Context.DesignHost;
					if (_host == null)
					{
						_host = new DefaultApplicationHost();
						QuabeTro.Design.Context.DesignHost = _host;
					}
				}
				return _host;
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// The base call runs Closing handlers first; Cancel is then set from the save prompt
			// alone, replacing any value those handlers set.
			base.OnClosing (e);
			// A null moniker means this prompt never offers to revert; it only asks to save,
			// discard or cancel.
			e.Cancel = ! this.EnsurePolicyDocumentSavedOrAbandoned(null);
		}

		protected override void OnClosed(EventArgs e)
		{
			try
			{
				// Extensions are shut down before the window leaves the static list.
				foreach(IPolicyDesignExtension extension in this._extensions)
				{
					extension.ShutDown();
				}
			}
			catch (Exception exception)
			{
				TraceHelper.TraceError(exception.ToString());
			}
			_extensions.Clear();
			// A document shared with other windows no longer retitles this closed one.
			if (_document != null) _document.PolicyDocumentChanged -= new EventHandler(HandlePolicyDocumentChanged);
			_loadedForms.Remove(this);
			base.OnClosed (e);

			// When the last window closes, the recent-document list is persisted and the host is
			// asked to exit; a failed save is traced and does not block the exit.
			if (_loadedForms.Count == 0)
			{
				try
				{
					RecentPolicyDocumentList.Instance.Save();
				}
				catch (Exception exception)
				{
					TraceHelper.TraceError(exception.ToString());
				}
				Host.Exit();
			}
		}
        
		/// <summary>
		/// Exit considers every loaded window, not just this one. With no dirty documents it closes
		/// them all at once; otherwise one dialog lists the dirty windows.
		/// </summary>
		private void _fileExit_CommandExecuted(object sender, CommandEventArgs e)
		{
			ArrayList dirtyForms = GetDirtyForms();
			if (dirtyForms.Count == 0)
			{
				// No dirty items;  quit.
				CloseAllForms();
				return;
			}

			using (PromptForSavePolicyDesignFormsForm form = new PromptForSavePolicyDesignFormsForm(dirtyForms))
			{
				DialogResult r = form.ShowDialog(this);
				switch (r)
				{
					case DialogResult.Cancel:
						return;

					// Marking the documents clean keeps each window's OnClosing from prompting
					// again during CloseAllForms.
					case DialogResult.No:
						// Discard all changes.
						foreach (PolicyDesignForm designForm in dirtyForms)
						{
							designForm.PolicyDocument.MarkClean();
						}
						CloseAllForms();
						break;

					case DialogResult.Yes:
						// Save selected forms and discard changes to others.

						// Get a list of forms to save
						ArrayList formsToSave = form.GetPolicyDesignFormsToSave();
						// Selected windows are saved in list order. If one save leaves its
						// document dirty, exit stops right there: windows already saved stay
						// saved, nothing is discarded and nothing closes.
						ArrayList formsToDiscard = new ArrayList();
						foreach (PolicyDesignForm designForm in dirtyForms)
						{
							if (formsToSave.Contains(designForm))
							{
								// Runs that window's own Save command, which goes to Save As for
								// unnamed or partially loaded documents, where the user may
								// cancel.
								designForm._fileSave.Execute();
								if (designForm.PolicyDocument.IsDirty)
								{
									// A file save failure (maybe user cancelled) occurred;  cancel exit.
									return;
								}
							}
							else
							{
								formsToDiscard.Add(designForm);
							}
						}
						// Unselected documents are discarded only after every selected save has
						// succeeded.
						foreach (PolicyDesignForm designForm in formsToDiscard)
						{
							designForm.PolicyDocument.MarkClean();
						}
						CloseAllForms();
						break;
				}
			}
		}

		/// <summary>
		/// Gets an <see cref="ArrayList"/> of <see cref="PolicyDesignForm"/> objects 
		/// whose <see cref="PolicyDesignForm.PolicyDocument"/> is currently dirty.
		/// </summary>
		/// <returns>An <see cref="ArrayList"/> of <see cref="PolicyDesignForm"/> objects.</returns>
		private static ArrayList GetDirtyForms()
		{
			ArrayList result = new ArrayList();
			foreach (PolicyDesignForm form in _loadedForms)
			{
				if (form.PolicyDocument != null && form.PolicyDocument.IsDirty) result.Add(form);
			}
			return result;
		}

		private static void CloseAllForms()
		{
			// Closes a copy of the list, because each Close runs OnClosed, which removes the
			// window from _loadedForms during the loop. A window whose OnClosing cancels stays
			// open.
			CloseForms(new ArrayList(_loadedForms));
		}

		private static void CloseForms(ArrayList forms)
		{
			foreach (PolicyDesignForm form in forms)
			{
				form.Close();
			}
		}
		
		/// <summary>
		/// Tooltips reuse the menu captions, so each toolbar button and its menu item show the same
		/// text.
		/// </summary>
		private void LoadImagesAndSetupStaticToolbarCommands()
		{
			this._buttonFileNew.ImageIndex = DesignHelper.GetSmallResourceImageIndex("file_new.bmp");
			this._buttonFileNew.ToolTipText = this._menuFileNew.Text;
			this._buttonFileOpen.ImageIndex = DesignHelper.GetSmallResourceImageIndex("file_open.bmp");
			this._buttonFileOpen.ToolTipText = this._menuFileOpen.Text;
			this._buttonFileSave.ImageIndex = DesignHelper.GetSmallResourceImageIndex("file_save.bmp");
			this._buttonFileSave.ToolTipText = this._menuFileSave.Text;
		}

		/// <summary>
		/// For example, display name "a.pol", a policy that formats as "P" and a designer caption
		/// "D" give "a.pol [P] - D" when clean and "a.pol [P] - D*" when dirty.
		/// </summary>
		private void RefreshCaption()
		{
			string caption = this.PolicyDocumentCaption;
            caption = caption + " - " + DesignHelper.DesignerWindowCaption;
			if (this.PolicyDocument != null && this.PolicyDocument.IsDirty)
			{
				caption = caption + "*";
			}
			this.Text = caption;
		}

		/// <summary>
		/// Used both for the window title and for the entries in the Window menu of every open
		/// window.
		/// </summary>
		internal string PolicyDocumentCaption
		{
			get
			{
				if (this.PolicyDocument == null) return ResHelper.GetString("Info.NoPolicyDocument");

				string moniker = null;
				if (this.PolicyDocument.PersistentMoniker.IsEmpty)
				{
					moniker = ResHelper.GetString("Info.UnnamedPolicy");
				}
				else
				{
					moniker = this.PolicyDocument.PersistentMoniker.DisplayName;
				}
				// The policy is formatted with its ToString.
				moniker = string.Format("{0} [{1}]", moniker, this.PolicyDocument.Policy);

				return moniker;
			}
		}

		/// <summary>
		/// If another loaded window already holds this file, that window is activated and reloads
		/// it, through the revert prompt when it is dirty, and this form is never shown. Otherwise
		/// this form is shown, which runs Load on first show, and then loads the file.
		/// </summary>
		public void OpenPolicyFile(string path)
		{
            FileMoniker moniker = new FileMoniker(path);
			foreach (PolicyDesignForm form in _loadedForms)
			{
				if (form.PolicyDocument != null && form.PolicyDocument.PersistentMoniker.Equals(moniker))
				{
					// Flash to activate window
					form.Activate();
					Application.DoEvents();
					// The moniker matches the loaded one, so a dirty document asks to revert
					// rather than to save.
					form.LoadPolicyDocument(new FilePolicyStore(), moniker);
					return;
				}
			}
			this.Show();
			this.Activate();
			Application.DoEvents();
			this.LoadPolicyDocument(new FilePolicyStore(), moniker);
		}

		/// <summary>
		/// Assigning the same document again just unsubscribes and resubscribes it. Only the active
		/// tab's control receives the document here; other tabs get it when they are next selected,
		/// through the ReferenceEquals check in the tab handler.
		/// </summary>
		public PolicyDocument PolicyDocument
		{
			get
			{
				return _document;
			}
			set
			{
				if (_document != null)
				{
					// Unsubscribing first means a document shared with another window only
					// retitles the windows that still hold it.
					_document.PolicyDocumentChanged -= new EventHandler(HandlePolicyDocumentChanged);
				}
				_document = value;
				if (_document != null)
				{
					_document.PolicyDocumentChanged += new EventHandler(HandlePolicyDocumentChanged);
				}
				if (_currentControlContext != null && _currentControlContext.ControlInstance != null)
				{
					_currentControlContext.ControlInstance.PolicyDocument = value;
				}
				foreach(IPolicyDesignExtension extension in this._extensions)
				{
					extension.PolicyDocument = value;
				}
				// Refresh also rebuilds the caption for the new document.
				this.Refresh();
			}
		}

		private void HandlePolicyDocumentChanged(object sender, EventArgs e)
		{
			this.RefreshCaption();
		}

		/// <summary>
		/// Adds the caption and the active context control to the normal repaint; both View &gt;
		/// Refresh and the PolicyDocument setter go through here.
		/// </summary>
		public override void Refresh()
		{
			RefreshCaption();
			base.Refresh ();
			if (_currentControlContext != null && _currentControlContext.ControlInstance != null)
			{
				((System.Windows.Forms.Control)_currentControlContext.ControlInstance).Refresh();
			}
		}

		#region File Menu Handlers

		/// <summary>
		/// Rebuilds the Recent Files list only when it is marked stale, and reads the Exit caption
		/// from the host on every popup. Errors are traced, not shown.
		/// </summary>
		private void _menuFile_Popup(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				if (this._recentListPopulationRequired)
				{
					this.PopulateRecentFilesMenu();
				}

				this._menuFileExit.Text = this.Host.ExitMenuCaption;
			}
			catch(Exception exception)
			{
				TraceHelper.TraceError(exception.ToString());
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// The flag is cleared first, so an exception partway through leaves the list as it is
		/// until something marks it stale again. An empty list leaves a disabled submenu with no
		/// items.
		/// </summary>
		private void PopulateRecentFilesMenu()
		{
			this._recentListPopulationRequired = false;

			this._menuRecentFiles.MenuItems.Clear();

			RecentPolicyDocumentEntry[] entries = RecentPolicyDocumentList.Instance.GetSortedList();
			if (entries.Length == 0)
			{
				this._menuRecentFiles.Enabled = false;
				return;
			}

			this._menuRecentFiles.Enabled = true;

			int count = 1;
			RecentPolicyDocumentMenuItem item;
			foreach (RecentPolicyDocumentEntry entry in entries)
			{
				item = new RecentPolicyDocumentMenuItem(entry);
				// Entries one to nine get mnemonics "&1" to "&9", so the third entry "x" becomes
				// "&3 x". The tenth becomes "1&0 x", and later entries keep their text unchanged.
				if (count <= 9)
				{
					item.Text = "&" + count + " " + item.Text;
				}
				else if (count == 10)
				{
					item.Text = "1&0 " + item.Text;
				}

				item.Click += new EventHandler(this.HandleOpenRecentDocument);
				this._menuRecentFiles.MenuItems.Add(item);
				count++;
			}
			// A separator and a Clear item bound to the clear command always end a non-empty list.
			this._menuRecentFiles.MenuItems.Add("-");
			MenuItem clearItem = new MenuItem(ResHelper.GetString("Menu.ClearMruList"));
			this._commandManager.SetCommand(clearItem, this._fileClearRecentFileList);
			this._menuRecentFiles.MenuItems.Add(clearItem);
		}
        
		/// <summary>
		/// A user cancel is only traced. Any other failure shows an error and removes the entry
		/// from the recent list so it is not offered again.
		/// </summary>
		private void HandleOpenRecentDocument(object sender, EventArgs e)
		{
			RecentPolicyDocumentMenuItem item = (RecentPolicyDocumentMenuItem)sender;
			try
			{
				LoadPolicyDocument(item.Entry.PersistentStore, item.Entry.PersistentMoniker);
			}
			catch (UserCancelledException exception)
			{
				TraceHelper.TraceWarning(exception.ToString());
			}
			catch (Exception exception)
			{
				DesignHelper.ShowError(ResHelper.GetString("Err.CannotLoadDocument", exception.Message), exception, this);
				RecentPolicyDocumentList.Instance.UnregisterEntry(item.Entry);
				this._recentListPopulationRequired = true;
			}
		}

		/// <summary>
		/// The target moniker is passed to the prompt, so reopening the file already loaded asks to
		/// revert instead of to save. If the store returns null, the current document stays. Load
		/// exceptions reach the caller; the finally block only restores the cursor.
		/// </summary>
		private void LoadPolicyDocument(PersistentStore store, PersistentMoniker moniker)
		{
			if (! this.EnsurePolicyDocumentSavedOrAbandoned(moniker)) return;

			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// The store clears this flag when the load was only partial.
				bool clean = true;
				AuthorizationPolicy policy = (AuthorizationPolicy)store.Load(moniker, ref clean);
				if (policy != null)
				{
					this.PolicyDocument = new PolicyDocument(store, policy, moniker);
					this.PolicyDocument.LoadedCleanly = clean;
					// A clean load goes into the recent list. An unclean load is marked dirty, and
					// because LoadedCleanly is false a later Save goes through Save As instead of
					// writing back to the source.
					if (clean)
					{
						RecentPolicyDocumentList.Instance.RegisterUsage(this.PolicyDocument);
						this._recentListPopulationRequired = true;
					}
					else
					{
						this.PolicyDocument.MarkDirty();
					}
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void PolicyDesignForm_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			try
			{
				// Only accept files to be dragged to the policy window
				e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.All : DragDropEffects.None;
			}
			catch (Exception exception)
			{
				TraceHelper.TraceError(exception.ToString());
				e.Effect = DragDropEffects.None;
			}
		}

		private void PolicyDesignForm_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			try
			{
				// Load policy from drag-dropped file, if any
				string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
				// Only the first dropped file is opened; any others are ignored.
				if (files == null || files.Length == 0) return;

				FilePolicyStore store = new FilePolicyStore();
				PersistentMoniker moniker = store.CreateMoniker(files[0]);
				// The moniker is built before prompting, so dropping the file already loaded asks
				// to revert.
				if (!this.EnsurePolicyDocumentSavedOrAbandoned(moniker)) return;
				// As in File > Close, the flag is cleared so LoadPolicyDocument does not ask again.
				if (this.PolicyDocument != null && this.PolicyDocument.IsDirty) this.PolicyDocument.MarkClean();

				this.LoadPolicyDocument(store, moniker);
			}
			catch (Exception exception)
			{
				DesignHelper.ShowError(exception.Message, exception, this);
			}
		}

		/// <summary>
		/// Returns true when the caller may go on to replace or close the document, and false when
		/// the user cancelled. Saving here does not mark the document clean; callers that keep the
		/// same document afterwards, such as Close and drag-drop, clear the flag themselves.
		/// </summary>
		private bool EnsurePolicyDocumentSavedOrAbandoned(PersistentMoniker newMoniker)
		{
			if (this.PolicyDocument == null || ! this.PolicyDocument.IsDirty) return true;

			// A document without a moniker must get a name from the store's prompt before it can
			// be saved; cancelling that prompt returns false.
			if (this.PolicyDocument.PersistentMoniker.IsEmpty)
			{
				string prompt = ResHelper.GetString("Info.AskForSaveModifiedDocument");
				DialogResult result = MessageBox.Show(this, prompt, DesignHelper.DesignerWindowCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
				if (result == DialogResult.Cancel) return false;
				if (result == DialogResult.No) return true;

				// result == yes
				PersistentMoniker moniker = this.PolicyDocument.PersistentStore.PromptForMoniker(this, this.PolicyDocument.Policy);
                // Lets the window repaint where the file dialog was before the save runs.
                Application.DoEvents();
				if (moniker == null) return false;
				this.PolicyDocument.PersistentMoniker = moniker;
			}
			else
			{
				// Reopening the same file offers to revert. Yes returns true without saving, so
				// the caller's load overwrites the edits.
				if (newMoniker != null && !newMoniker.IsEmpty && newMoniker.Equals(this.PolicyDocument.PersistentMoniker))
				{
					string prompt = ResHelper.GetString("Info.AskForRevertToSavedDocument");
					DialogResult result = MessageBox.Show(this, prompt, DesignHelper.DesignerWindowCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
					if (result == DialogResult.No) return false;
					else return true;	// Return in hopes that documetn gets overwritten later.
				}
                              
				string savePrompt = ResHelper.GetString("Info.AskForSaveModifiedDocument");
				DialogResult saveResult = MessageBox.Show(this, savePrompt, DesignHelper.DesignerWindowCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
				if (saveResult == DialogResult.Cancel) return false;
				if (saveResult == DialogResult.No) return true;
			}

			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// Reached only when the user chose Yes. A store exception propagates, and the
				// caller then does not replace the document.
				this.PolicyDocument.PersistentStore.Save(this.PolicyDocument.Policy, this.PolicyDocument.PersistentMoniker);
				RecentPolicyDocumentList.Instance.RegisterUsage(this.PolicyDocument);
				this._recentListPopulationRequired = true;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

			return true;
		}
        
		#endregion

		private void _viewRefresh_CommandExecuted(object sender, CommandEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				this.Refresh();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void _fileClearRecentFileList_CommandExecuted(object sender, CommandEventArgs e)
		{
			RecentPolicyDocumentList.Instance.Clear();
			this._recentListPopulationRequired = true;
		}

		private void _fileNew_CommandExecuted(object sender, CommandEventArgs e)
		{
			if (! this.EnsurePolicyDocumentSavedOrAbandoned(null)) return;
			this.PolicyDocument = DesignHelper.CreateDefaultPolicyDocument();
		}

		private void _fileOpen_CommandExecuted(object sender, CommandEventArgs e)
		{
			// A null moniker means the user cancelled the open dialog; DoEvents repaints the area
			// the dialog covered first.
			PersistentMoniker moniker = DesignHelper.GetDefaultPolicyStore().Open(this);
			Application.DoEvents();
			if (moniker == null) return;

			this.LoadPolicyDocument(DesignHelper.GetDefaultPolicyStore(), moniker);
		}

		private void _fileSave_CommandExecuted(object sender, CommandEventArgs e)
		{
			// Goes through Save As when there is no name yet or the document was loaded only
			// partially, so a partial load is not written back over its source.
			if (this.PolicyDocument.PersistentMoniker.IsEmpty || ! this.PolicyDocument.LoadedCleanly)
			{
				this._fileSaveAs.Execute();
				return;
			}

			// The document is marked clean only after the store's Save returns; if it throws, the
			// document stays dirty, which the Exit handler checks.
			this.PolicyDocument.PersistentStore.Save(this.PolicyDocument.Policy, this.PolicyDocument.PersistentMoniker);
			this.PolicyDocument.MarkClean();
			RecentPolicyDocumentList.Instance.RegisterUsage(this.PolicyDocument);
			this._recentListPopulationRequired = true;
		}

		private void _fileSaveAs_CommandExecuted(object sender, CommandEventArgs e)
		{
			// Saves under the new moniker before adopting it, so a failed save keeps the old name
			// and the dirty flag.
			PersistentMoniker moniker = this.PolicyDocument.PersistentStore.PromptForMoniker(this, this.PolicyDocument.Policy);
			if (moniker == null) return;

			this.PolicyDocument.PersistentStore.Save(this.PolicyDocument.Policy, moniker);
			this.PolicyDocument.PersistentMoniker = moniker;
			this.PolicyDocument.MarkClean();
			RecentPolicyDocumentList.Instance.RegisterUsage(this.PolicyDocument);
			this._recentListPopulationRequired = true;
		}

		/// <summary>
		/// Closes only this window. Marking the document clean keeps OnClosing from asking a second
		/// time. Closing the last window exits the host through OnClosed.
		/// </summary>
		private void _fileClose_CommandExecuted(object sender, CommandEventArgs e)
		{
			if (! this.EnsurePolicyDocumentSavedOrAbandoned(null)) return;
			if (this.PolicyDocument != null && this.PolicyDocument.IsDirty) this.PolicyDocument.MarkClean();

			this.Close();
		}
		
		private void _toolsClonePolicy_CommandExecuted(object sender, CommandEventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// Opens a new window holding a copy of the current policy, so edits there do not
				// reach this document.
				DesignHelper.ShowNewPolicyWindow(DesignHelper.ClonePolicy(this.PolicyDocument.Policy), false);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void _windowNewWindow_CommandExecuted(object sender, CommandEventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// With Shift held, the new window shares this same PolicyDocument object, so edits
				// and dirty state show in both windows. Otherwise it opens a default policy.
				if (KeyboardHelper.IsShiftPressed)
				{
					PolicyDesignForm window = new PolicyDesignForm();
					window.Show();
					window.PolicyDocument = this.PolicyDocument;
				}
				else
				{
					DesignHelper.ShowNewPolicyWindow(DesignHelper.LoadDefaultPolicy(), false);
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void _menuWindow_Popup(object sender, System.EventArgs e)
		{
			try
			{
				// Only earlier window entries are removed; New Window and its separator stay. The
				// copy lets items be removed while iterating.
				ArrayList itemsToRemove = new ArrayList(this._menuWindow.MenuItems);
				foreach (MenuItem item in itemsToRemove)
				{
					if (item is PolicyDesignFormWindowMenuItem) this._menuWindow.MenuItems.Remove(item);
				}
				
				int count = 1;
				string caption;
				PolicyDesignFormWindowMenuItem windowItem;
				foreach (PolicyDesignForm window in _loadedForms)
				{
					caption = count.ToString();
					// Numbering matches the recent-files list: "&1." to "&9.", then "1&0.", then
					// plain "11." and so on. The entry for this window is checked.
					if (count <= 9)
					{
						caption = "&" + count;
					}
					else if (count == 10)
					{
						caption = "1&0";
					}
					caption = caption + ". " + window.PolicyDocumentCaption;
							
					windowItem = new PolicyDesignFormWindowMenuItem(window, caption);
					windowItem.Checked = window.Equals(this);
					windowItem.Click += new EventHandler(this.HandlePolicyDesignFormWindowMenuItemClick);
					this._menuWindow.MenuItems.Add(windowItem);
					count++;
				}
			}
			catch (Exception exception)
			{
				DesignHelper.ShowError(exception.Message, exception, this);
			}
		}

		private void HandlePolicyDesignFormWindowMenuItemClick(object sender, EventArgs e)
		{
			try
			{
				PolicyDesignForm window = ((PolicyDesignFormWindowMenuItem)sender).PolicyDesignForm;
				// The target window may have closed after the menu was built.
				if (window != null && !window.IsDisposed) 
				{
					window.Activate();
				}
			}
			catch (Exception exception)
			{
				DesignHelper.ShowError(exception.Message, exception, this);
			}
		}

		private void PolicyDesignForm_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// KeyPreview is on, so the form sees F6 before the focused control does. F6 goes
				// to the next window and Ctrl+F6 to the previous one; F6 with any other modifier
				// is consumed but does nothing.
				if (e.KeyCode == Keys.F6)
				{
					e.Handled = true;
					if (e.Modifiers == Keys.Control)
					{
						CycleWindow(-1);
					}
                    else if (e.Modifiers == Keys.None)
                    {
						CycleWindow(1);
                    }
				}
			}
			catch (Exception exception)
			{
				TraceHelper.TraceError(exception.ToString());
			}
		}
		
		private void CycleWindow(int increment)
		{
			// Wraps around in both directions: with three windows, +1 from index 2 gives 3, which
			// becomes 0, and -1 from index 0 gives -1, which becomes 2.
			int index = increment + _loadedForms.IndexOf(this);
			if (index >= _loadedForms.Count) 
			{
				index = 0;
			}
			else if (index < 0) 
			{
				index = _loadedForms.Count - 1;
			}
			
			((PolicyDesignForm)_loadedForms[index]).Activate();
		}

		private void _helpAbout_CommandExecuted(object sender, CommandEventArgs e)
		{
			using (AboutForm form = new AboutForm())
			{
				form.ShowDialog(this);
			}
		}

		#region IPolicyDesignHost Members

		/// <summary>
		/// Lets extensions and context controls add items to the standard top-level menus; any
		/// other value returns null.
		/// </summary>
		public System.Windows.Forms.MenuItem GetHostMenu(PolicyDesignHostMenuItem item)
		{
			switch(item)
			{
				case PolicyDesignHostMenuItem.File:
					return this._menuFile;

				case PolicyDesignHostMenuItem.Edit:
					return this._menuEdit;

				case PolicyDesignHostMenuItem.View:
					return this._menuView;

				case PolicyDesignHostMenuItem.Tools:
					return this._menuTools;

				case PolicyDesignHostMenuItem.Window:
					return this._menuWindow;

				case PolicyDesignHostMenuItem.Help:
					return this._menuHelp;
			}
			return null;
		}

		public System.Windows.Forms.ToolBar HostToolBar
		{
			get
			{
				return this._mainToolbar;
			}
		}

		public System.Windows.Forms.StatusBar HostStatusBar
		{
			get
			{
				return this._statusBar;
			}
		}

		public System.Windows.Forms.IWin32Window HostWindow
		{
			get
			{
				return this;
			}
		}

		public QuabeTro.Windows.Forms.CommandManagement.CommandManager HostCommandManager
		{
			get
			{
				return this._commandManager;
			}
		}

		#endregion

		/// <summary>
		/// Scans non-system assemblies for public, creatable types that implement
		/// IPolicyDesignExtension. Each one is created, initialized with this window as host, given
		/// the current document and then kept. A type that fails at any of these steps is traced
		/// and left out.
		/// </summary>
		private void LoadExtensions()
		{
			Type[] extensionTypes = Context.GetAvailableTypes(typeof(object), 
				new Context.AssemblyFilterDelegate(Context.IsNonSystemAssemblyFilter), 
				new Context.TypeFilterDelegate(IsPolicyDesignExtensionFilter));

			IPolicyDesignExtension extension;
			foreach (Type extensionType in extensionTypes)
			{
				try
				{
					extension = Activator.CreateInstance(extensionType) as IPolicyDesignExtension;
					if (extension != null)
					{
						extension.Initialize(this);
						extension.PolicyDocument = this.PolicyDocument;
						_extensions.Add(extension);
					}
				}
				catch (Exception exception)
				{
					TraceHelper.TraceError(exception.ToString());
				}
			}
		}
		
		private bool IsPolicyDesignExtensionFilter(System.Reflection.Assembly assembly, Type baseType, Type currentType)
		{
			return Context.IsPublicCreatableTypeFilter(assembly, baseType, currentType) && typeof(IPolicyDesignExtension).IsAssignableFrom(currentType);
		}
		
		/// <summary>
		/// Makes one tab per context control type, ordered by OrdinalComparer. Only the
		/// ControlContext is created here; the control itself is built the first time its tab is
		/// selected.
		/// </summary>
		private void InitializeControlContexts()
		{
			this._tabs.TabPages.Clear();
			this._currentControlContext = null;
			Type[] types = Context.GetAvailableTypes(typeof(System.Windows.Forms.Control), 
				new Context.AssemblyFilterDelegate(Context.IsNonSystemAssemblyFilter), 
				new Context.TypeFilterDelegate(IsValidContextControlTypeFilter));

			ArrayList controlTypes = new ArrayList(types);
			controlTypes.Sort(new OrdinalComparer());
            
			ControlContext context;
			TabPage page;
			foreach (Type controlType in controlTypes)
			{
				context = new ControlContext(this, controlType);
				page = new TabPage();
				page.Tag = context;
				page.Text = context.ContextName;
				page.ToolTipText = context.ContextDescription;
				this._tabs.TabPages.Add(page);
			}

			if (this._tabs.TabPages.Count > 0)
			{
				this._tabs.SelectedIndex = 0;
				// Called directly because assigning the index the tabs already have need not raise
				// SelectedIndexChanged.
				this._tabs_SelectedIndexChanged(this._tabs, EventArgs.Empty);
			}
		}

		private bool IsValidContextControlTypeFilter(System.Reflection.Assembly assembly, Type baseType, Type currentType)
		{
			return Context.IsPublicCreatableTypeFilter(assembly, baseType, currentType) && typeof(IPolicyDesignContextControl).IsAssignableFrom(currentType);
		}
        
		/// <summary>
		/// Switching tabs removes the previous control's menu items and toolbar buttons and
		/// deactivates it. The new control is created on first use, activated, given the document
		/// if it holds another one, and asked to add its own commands. Finally every top-level menu
		/// with no items is disabled.
		/// </summary>
		private void _tabs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				this.SuspendLayout();
				this._mainToolbar.SuspendLayout();

				// Remove context-related commands added from the previosu context control instance.
				if (this._currentControlContext != null)
				{
					this.RemoveAllContextRelatedCommands(this._currentControlContext.ControlInstance);
					this._currentControlContext.ControlInstance.ContextDeactivated();
				}

				// Load the active context control instance if not already loaded.
				this._currentControlContext = (ControlContext)this._tabs.SelectedTab.Tag;
				if (this._currentControlContext.ControlInstance == null)
				{
					this._currentControlContext.CreateControlInstance();

					System.Windows.Forms.Control control = this._currentControlContext.ControlInstance as System.Windows.Forms.Control;
					// Docking to fill and the BeginInit/EndInit pair, while tab layout is
					// suspended, let the control lay itself out once inside the tab page.
					control.Dock = DockStyle.Fill;
					
					// Set up control to be able to layout reasonably inside its container.
					ISupportInitialize init = control as ISupportInitialize;
					this._tabs.SuspendLayout();
					if (init != null) init.BeginInit();
					this._tabs.SelectedTab.Controls.Add(control);
					if (init != null) init.EndInit();
					this._tabs.ResumeLayout();
				}

				this._currentControlContext.ControlInstance.ContextActivated(this);
				// Controls created earlier may still hold an older document from before this tab
				// was last selected.
				if (! object.ReferenceEquals(this._currentControlContext.ControlInstance.PolicyDocument, this.PolicyDocument))
				{
					this._currentControlContext.ControlInstance.PolicyDocument = this.PolicyDocument;
				}
				this._currentControlContext.ControlInstance.AddContextCommands();
                
				// Disable menus that have no items
				foreach (MenuItem menu in this._mainMenu.MenuItems)
				{
					// Runs after the new commands are added, so a menu that only context or
					// extension items fill, such as Edit, is enabled only while it has items.
					menu.Enabled = (menu.MenuItems.Count > 0);
				}
			}
			catch (Exception exception)
			{
				DesignHelper.ShowError(exception);
			}
			finally
			{
				this._mainToolbar.ResumeLayout();
				this.ResumeLayout();
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Only commands from the control's own command manager count; a control without one
		/// contributes nothing to remove. Items are gathered in full before removal, and menu items
		/// that already have no parent are left alone.
		/// </summary>
		private void RemoveAllContextRelatedCommands(IPolicyDesignContextControl contextControl)
		{
			CommandManager commandManager = contextControl.GetContextCommandManager();
			if (commandManager == null) return;
        
            ArrayList menuItems = new ArrayList();
            ArrayList toolButtons = new ArrayList();

			// Track down any menu items and toolbar buttons that reference commands.  Cannot modify collection inside nested loop.
			foreach (Command command in commandManager.Commands)
			{
				this.GetMenuItemsForCommand(commandManager, command, menuItems);
				foreach (ToolBarButton button in this._mainToolbar.Buttons)
				{
					if (command.Equals(commandManager.GetCommand(button))) toolButtons.Add(button);
				}
			}

			// Remove menu items from menus and dispose of them.
			foreach (MenuItem item in menuItems)
			{
				if (item.Parent != null) 
				{
					item.Parent.MenuItems.Remove(item);
					item.Dispose();
				}
			}

			// Remove toolbar buttons from main toolbar and dispose of them.
			foreach (ToolBarButton button in toolButtons)
			{
				this._mainToolbar.Buttons.Remove(button);
				button.Dispose();
			}
		}

		private void GetMenuItemsForCommand(CommandManager commandManager, Command command, ArrayList menuItems)
		{
			foreach (MenuItem rootItem in this._mainMenu.MenuItems)
			{
				this.GetMenuItemsForCommandCore(rootItem, commandManager, command, menuItems);
			}
		}
		
		/// <summary>
		/// Searches depth-first through every level below each top-level menu, checking an item
		/// before its children.
		/// </summary>
		private void GetMenuItemsForCommandCore(MenuItem parent, CommandManager commandManager, Command command, ArrayList menuItems)
		{
			foreach (MenuItem item in parent.MenuItems)
			{
				if (command.Equals(commandManager.GetCommand(item))) menuItems.Add(item);

				this.GetMenuItemsForCommandCore(item, commandManager, command, menuItems);
			}
		}

		/// <summary>
		/// Opens a fixed vendor page through DesignHelper.ShowUrl.
		/// </summary>
		private void _helpHomepage_CommandExecuted(object sender, CommandEventArgs e)
		{
			DesignHelper.ShowUrl("http://www.vendor.example/caze_default.asp");
		}

		private void _helpOnlineSupport_CommandExecuted(object sender, CommandEventArgs e)
		{
			DesignHelper.ShowUrl("http://www.vendor.example/forums/");
		}
        
		/// <summary>
		/// The command manager raises this repeatedly, so it does double duty: it sets enabled
		/// states and also polls for pending open requests.
		/// </summary>
		private void _commandManager_RefreshCommandState(object sender, EventArgs e)
		{
			if (this._refreshCommandStateDisabled) return;

			PolicyDocument document = this.PolicyDocument;
			AuthorizationPolicy policy = null;
			if (document != null) policy = document.Policy;
			
			// Save is enabled for a dirty document or one that has never been named; a clean,
			// named document disables it.
			this._fileSave.Enabled = (document != null && (document.IsDirty || document.PersistentMoniker.IsEmpty));
			this._fileSaveAs.Enabled = (document != null);
			this._fileClose.Enabled = (document != null);
			this._fileExit.Enabled = Host.CanExit;
			this._viewRefresh.Enabled = (policy != null);
			this._toolsClonePolicy.Enabled = (policy != null);
			this._windowNewWindow.Enabled = true;
			
			string[] args = null;
			// Taking and clearing the slot under the lock means only one window handles each
			// request.
			lock (typeof(PolicyDesignForm))
			{
				args = _remoteOpenArgs;
				_remoteOpenArgs = null;
			}

			if (args != null && args.Length > 0)
			{
				PolicyDesignForm window = new PolicyDesignForm();
				window.OpenPolicyFile(args[0]);
				// Another window already had the file, so this one was never shown.
				if (! window.Visible) window.Dispose();
			}
		}
        
		/// <summary>
		/// Marks the exception handled after showing it, so failures in command handlers surface as
		/// error dialogs owned by this window.
		/// </summary>
		private void _commandManager_ExecuteException(object sender, ExecuteExceptionEventArgs e)
		{
			try
			{
				DesignHelper.ShowError(e.Exception.Message, e.Exception, this);
				e.Handled = true;
			}
			catch (Exception exception)
			{
				TraceHelper.TraceError(exception.ToString());
			}
		}
        
        #region DefaultApplicationHost class
        
        /// <summary>
        /// Fallback host used when no shared design host is registered: Exit ends the message loop
        /// of the current thread, and exiting is always allowed.
        /// </summary>
        private class DefaultApplicationHost : QuabeTro.Design.IDesignApplicationHost
        {
            #region QuabeTro.Design.IDesignHost Members

            public string ExitMenuCaption 
            {
                get
                {
                    return ResHelper.GetString("Menu.Exit");
                }
            }

            public void Exit()
            {
                Application.ExitThread();
            }

            public bool CanExit
            {
                get
                {
                    return true;
                }
            }

            #endregion
            
        }

        #endregion

        #region OrdinalComparer class
        
        /// <summary>
        /// Sorts Type objects by OrdinalAttribute when both types have one: ordinals 2 and 5 give
        /// -3, so the first type comes first. If either type has no attribute, names are compared
        /// case-insensitively with the invariant culture. Non-Type values compare equal.
        /// </summary>
        private class OrdinalComparer : IComparer
        {
            #region IComparer Members

            public int Compare(object x, object y)
            {
                Type tx = x as Type;
                Type ty = y as Type;
                if (tx == null || ty == null) return 0;

                object[] tattsx = tx.GetCustomAttributes(typeof(OrdinalAttribute), false);
                object[] tattsy = ty.GetCustomAttributes(typeof(OrdinalAttribute), false);

                if (tattsx == null || tattsx.Length == 0 || tattsy == null || tattsy.Length == 0)
                {
                    return string.Compare(tx.Name, ty.Name, true, System.Globalization.CultureInfo.InvariantCulture);
                }

                return ((OrdinalAttribute)tattsx[0]).Ordinal - ((OrdinalAttribute)tattsy[0]).Ordinal;
            }

            #endregion
        }
        
        #endregion

        #region ControlContext class

        /// <summary>
        /// Pairs one tab with one control type; it holds the lazily created control instance and
        /// caches the type's context attribute.
        /// </summary>
        private class ControlContext
        {
            public ControlContext(PolicyDesignForm owner, Type controlType)
            {
                this._owner = owner;
                this._controlType = controlType;
            }

            /// <summary>
            /// Falls back to the type's display name when the type has no context attribute.
            /// </summary>
            public string ContextName
            {
                get
                {
                    if (this.EnsureContextAttribute())
                    {
                        return this._contextAttribute.ContextName;
                    }
                    else
                    {
                        return DesignHelper.GetTypeDisplayName(this._controlType);
                    }
                }
            }
            
            /// <summary>
            /// Falls back to the type's full name when the type has no context attribute.
            /// </summary>
            public string ContextDescription
            {
                get
                {
                    if (this.EnsureContextAttribute())
                    {
                        return this._contextAttribute.ContextDescription;
                    }
                    else
                    {
                        return this._controlType.FullName;
                    }
                }
            }
            
            public IPolicyDesignContextControl ControlInstance
            {
                get
                {
                    return this._controlInstance;
                }
            }
            
            /// <summary>
            /// Each call creates a new instance and replaces the stored one; the tab handler calls
            /// it only while ControlInstance is null.
            /// </summary>
            public void CreateControlInstance()
            {
                this._controlInstance = (IPolicyDesignContextControl)Activator.CreateInstance(this._controlType);
            }

            /// <summary>
            /// Inherited attributes count, and only the first one is used. A missing attribute is
            /// not cached, so the lookup repeats on each call.
            /// </summary>
            private bool EnsureContextAttribute()
            {
                if (this._contextAttribute != null) return true;

                object[] atts = this._controlType.GetCustomAttributes(typeof(PolicyDesignContextControlAttribute), true);
                if (atts == null || atts.Length == 0) return false;
                
                this._contextAttribute = (PolicyDesignContextControlAttribute)atts[0];
                return true;
            }

            private PolicyDesignForm _owner;
            private Type _controlType;
            private IPolicyDesignContextControl _controlInstance;
            private PolicyDesignContextControlAttribute _contextAttribute;
        }
        #endregion
	}
}
