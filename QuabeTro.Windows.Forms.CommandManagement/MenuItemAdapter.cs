/*
 * Binds one Windows Forms MenuItem to one Command, built by the nested Factory after an exact type
 * check. The constructor hooks Click, which runs Command.Execute, and Disposed, which disposes the
 * adapter. UpdateUIElementDisplay copies Enabled, Checked, Visible and any non-empty Text from the
 * command to the menu item. After Dispose both references are null, so updates do nothing.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace QuabeTro.Windows.Forms.CommandManagement
{
    public class MenuItemAdapter :IUIElementAdapter
    {
        private Command _command;
        private MenuItem _menuItem;
        
        public class Factory : IUIElementAdapterFactory
        {
            IUIElementAdapter IUIElementAdapterFactory.CreateAdapter(Command cmd, object uiElement)
            {
                UIAdapterServices.CheckUIElementType(uiElement, typeof(MenuItem));
                return new MenuItemAdapter(cmd,(MenuItem)uiElement);
            }
            
            public Type UIElementType
            {
                get{ return typeof(MenuItem);}
            }
        }

        private MenuItemAdapter(Command cmd, MenuItem menuItem)
        {
            _command = cmd;
            _menuItem = menuItem;
            // The handlers are attached directly here, so the menu item passed in must not be
            // null; Dispose removes them again while the menu item reference is still set.
            _menuItem.Click += OnMenuItemClick;
            _menuItem.Disposed += OnMenuItemDisposed;
        }
        
        public void Dispose()
        {
            this._command = null;
            if(_menuItem != null)
            {
                _menuItem.Click -= OnMenuItemClick;
                _menuItem.Disposed -= OnMenuItemDisposed;
            }
            this._menuItem = null;
        }
        
        public Command Command
        {
            get { return _command; }
        }
        
        public object UIElement
        {
            get{ return _menuItem;}
        }
        
        private void OnMenuItemClick(object sender,EventArgs e)
        {
            _command.Execute();
        }
        
        private void OnMenuItemDisposed(object sender,EventArgs e)
        {
            this._menuItem = null;
            this.Dispose();
        }
        
        public void UpdateUIElementDisplay()
        {
            if(!IsValid)
            {
                return;
            }
            _menuItem.Enabled = _command.Enabled;
            _menuItem.Checked = _command.Checked;
            _menuItem.Visible = _command.Visible;
            // Strings.Len returns 0 for a null string, so a command without text keeps the menu
            // item's existing caption.
            if(Strings.Len(_command.Text) > 0)
            {
                _menuItem.Text = _command.Text;
            }
        }
        
        private bool IsValid
        {
            get
            {
                if(_command == null || _menuItem == null)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
