/*
 * Lets the user check roles in a list and then finish with a commit or a cancel: Enter,
 * double-click and the OK link commit, while Escape and the Cancel link do not. Each of these sets
 * IsCommitted before raising UserInteractionFinished, so a handler reads IsCommitted and the
 * checked items of List to learn the outcome. The list's context menu checks, unchecks or inverts
 * all items by running one per-index delegate over every index.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using QuabeTro.Design.Controls;

namespace QuabeTro.Constable.Design.Controls
{
	/// <summary>
	/// A checked list of roles with OK and Cancel links.
	/// </summary>
	public class RolesSelectorControl : UserControl
	{
		#region fields
		private KeyboardDrivenCheckedListBox _list;
		private LinkLabel _okLink;
		private LinkLabel _cancelLink;
		private ContextMenu _listMenu;
		private MenuItem _menuSelectAll;
		private MenuItem _menuUnselectAll;
		private MenuItem _menuInvertSelection;
		/// <summary>
		/// Backing delegate for UserInteractionFinished; the accessors below combine handlers into
		/// it and remove them from it.
		/// </summary>
		private EventHandler _userInteractionFinished;
		private bool _isCommitted;
		#endregion

		private System.ComponentModel.Container components = null;

		public RolesSelectorControl()
		{
			// This call is required by the Windows.Forms Designer.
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._list = new QuabeTro.Design.Controls.KeyboardDrivenCheckedListBox();
			this._listMenu = new ContextMenu();
			this._menuSelectAll = new System.Windows.Forms.MenuItem();
			this._menuUnselectAll = new System.Windows.Forms.MenuItem();
			this._menuInvertSelection = new System.Windows.Forms.MenuItem();
			this._okLink = new System.Windows.Forms.LinkLabel ();
			this._cancelLink = new System.Windows.Forms.LinkLabel ();
			this.SuspendLayout();
			// 
			// _list
			// 
			this._list.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this._list.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._list.CheckOnClick = true;
			this._list.ContextMenu = _listMenu;
			this._list.IntegralHeight = false;
			this._list.Location = new System.Drawing.Point(0, 0);
			this._list.Name = "_list";
			this._list.Size = new System.Drawing.Size(240, 192);
			this._list.TabIndex = 0;
			this._list.KeyDown += new System.Windows.Forms.KeyEventHandler(this._list_KeyDown);
			this._list.DoubleClick += new EventHandler(this._list_DoubleClick);
			this._list.EscapePressed +=new KeyEventHandler(_list_EscapePressed);
			this._list.EnterPressed +=new KeyEventHandler(_list_EnterPressed);

			// 
			// _listMenu
			// 
			this._listMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { 
														  this._menuSelectAll,
														  this._menuUnselectAll,
														  this._menuInvertSelection});
			this._listMenu.Popup += new EventHandler(this._listMenu_Popup);
			// 
			// _menuSelectAll
			// 
			this._menuSelectAll.Index = 0;
			this._menuSelectAll.Text = "&Select All";
			this._menuSelectAll.Click += new EventHandler(this._menuSelectAll_Click);
			// 
			// _menuUnselectAll
			// 
			this._menuUnselectAll.Index = 1;
			this._menuUnselectAll.Text = "&Unselect All";
			this._menuUnselectAll.Click += new EventHandler(this._menuUnselectAll_Click);
			// 
			// _menuInvertSelection
			// 
			this._menuInvertSelection.Index = 2;
			this._menuInvertSelection.Text = "&Invert Selection";
			this._menuInvertSelection.Click += new EventHandler(this._menuInvertSelection_Click);
			// 
			// _okLink
			// 
			this._okLink.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this._okLink.Location = new Point(80, 200);
			this._okLink.Name = "_okLink";
			this._okLink.Size = new System.Drawing.Size(80, 23);
			this._okLink.TabIndex = 1;
			this._okLink.TabStop = true;
			this._okLink.Text = "[__OK__]";
			this._okLink.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this._okLink.UseMnemonic = false;
			this._okLink.LinkClicked +=new LinkLabelLinkClickedEventHandler(_okLink_LinkClicked);
			// 
			// _cancelLink
			// 
			this._cancelLink.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this._cancelLink.Location = new Point(152, 200);
			this._cancelLink.Name = "_cancelLink";
			this._cancelLink.Size = new System.Drawing.Size(80, 23);
			this._cancelLink.TabIndex = 2;
			this._cancelLink.TabStop = true;
			this._cancelLink.Text = "[ Cancel ]";
			this._cancelLink.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this._cancelLink.UseMnemonic = false;
			this._cancelLink.LinkClicked +=new LinkLabelLinkClickedEventHandler(_cancelLink_LinkClicked);
			// 
			// RolesSelectorControl
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this._cancelLink);
			this.Controls.Add(this._okLink);
			this.Controls.Add(this._list);
			this.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Name = "RolesSelectorControl";
			this.Size = new System.Drawing.Size(240, 232);
			this.ResumeLayout(false);
		}
		#endregion

		public event EventHandler UserInteractionFinished
		{
			// Synchronized makes add and remove lock on the instance, so subscriptions made at the
			// same moment do not drop each other's handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_userInteractionFinished = (EventHandler) Delegate.Combine(_userInteractionFinished, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_userInteractionFinished = (EventHandler) Delegate.Remove(_userInteractionFinished, value);
			}
		}

		public CheckedListBox List
		{
			get
			{
				return _list;
			}
		}

		/// <summary>
		/// False until a commit happens; each finishing action overwrites it before the event is
		/// raised.
		/// </summary>
		public bool IsCommitted
		{
			get
			{
				return _isCommitted;
			}
		}

		private void _list_EnterPressed(object sender, KeyEventArgs e)
		{
			_isCommitted = true;
			OnUserInteractionFinished();
		}

		private void _list_EscapePressed(object sender, KeyEventArgs e)
		{
			_isCommitted = false;
			OnUserInteractionFinished();
		}

		private void _okLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			_isCommitted = true;
			OnUserInteractionFinished();
		}

		private void _cancelLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			_isCommitted = false;
			OnUserInteractionFinished();
		}

		private void _list_DoubleClick(object sender, EventArgs e)
		{
			_isCommitted = true;
			OnUserInteractionFinished();
		}

		private void OnUserInteractionFinished()
		{
			if(_userInteractionFinished!=null)
				_userInteractionFinished(this,EventArgs.Empty);
		}

		private void _list_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		}

		private delegate void SelectionDelegate(int index);

		private void _listMenu_Popup(object sender, EventArgs e)
		{
			RefreshMenuEnabledState();
		}

		/// <summary>
		/// With 3 items and 1 checked, all three menu items are enabled. Invert is enabled whenever
		/// the list has any item, because the checked and unchecked counts cannot both equal a
		/// nonzero total.
		/// </summary>
		private void RefreshMenuEnabledState()
		{
			int numChecked = _list.CheckedItems.Count;
			int numTotal = _list.Items.Count;
			int numUnchecked = numTotal - numChecked;

			_menuSelectAll.Enabled = numUnchecked > 0;
			_menuUnselectAll.Enabled = numChecked > 0;
			_menuInvertSelection.Enabled = (numTotal > 0) && ((numChecked != numTotal) || (numUnchecked != numTotal));
		}

		private void _menuSelectAll_Click(object sender, EventArgs e)
		{
			DoSelection (new SelectionDelegate(SelectAllDelegate));
		}

		private void _menuUnselectAll_Click(object sender, EventArgs e)
		{
			DoSelection (new SelectionDelegate(UnselectAllDelegate));
		}

		private void _menuInvertSelection_Click(object sender, EventArgs e)
		{
			DoSelection (new SelectionDelegate(InvertSelectionDelegate));
		}

		/// <summary>
		/// Applies the delegate to each index in order; an exception stops the loop, leaves the
		/// earlier items changed, and is shown in an error dialog.
		/// </summary>
		private void DoSelection (SelectionDelegate del)
		{
			try
			{
				for (int i=0; i<_list.Items.Count; i++)
				{
					del(i);
				}
			}
			catch(Exception ex)
			{
				DesignHelper.ShowError(ex);
			}
		}

		private void SelectAllDelegate(int index)
		{
			_list.SetItemChecked (index, true);
		}

		private void UnselectAllDelegate(int index)
		{
			_list.SetItemChecked (index, false);
		}

		private void InvertSelectionDelegate(int index)
		{
			_list.SetItemChecked (index, ! _list.GetItemChecked(index));
		}
	}
}
