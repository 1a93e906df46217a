using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;

namespace QuabeTro.Windows.Forms.CommandManagement
{
    /// <summary>
    /// Binds one Command to one MenuItem: a click executes the command and UpdateUIElementDisplay
    /// copies the command state onto the item.
    /// </summary>
    public class MenuItemAdapter :IUIElementAdapter
    {
        private Command _Cmd;
        private MenuItem _MenuItem;
        
        public class Factory : IUIElementAdapterFactory
        {
            IUIElementAdapter IUIElementAdapterFactory.CreateAdapter(Command cmd, object uiElement)
            {
                // The exact-type check runs before the cast, so a wrong element gives
                // InvalidOperationException instead of InvalidCastException.
                UIAdapterServices.CheckUIElementType(RuntimeHelpers.GetObjectValue(uiElement), typeof(MenuItem));
                return new MenuItemAdapter(cmd,(MenuItem)uiElement);
            }
            
            public Type UIElementType
            {
                get{ return typeof(MenuItem);}
            }
        }

        private MenuItemAdapter(Command cmd, MenuItem menuItem)
        {
            _Cmd = cmd;
            _MenuItem = menuItem;
            // Both handlers stay attached until Dispose or until the menu item itself is disposed.
            _MenuItem.Click += OnMenuItemClick;
            _MenuItem.Disposed += OnMenuItemDisposed;
        }
        
        public void Dispose()
        {
            // Safe to call more than once; after the first call both fields are null and the
            // unhooking is skipped.
            this._Cmd = null;
            if(_MenuItem != null)
            {
                _MenuItem.Click -= OnMenuItemClick;
                _MenuItem.Disposed -= OnMenuItemDisposed;
            }
            this._MenuItem = null;
        }
        
        public Command Command
        {
            get { return _Cmd; }
        }
        
        public object UIElement
        {
            get{ return _MenuItem;}
        }
        
        private void OnMenuItemClick(object sender,EventArgs e)
        {
            _Cmd.Execute();
        }
        
        private void OnMenuItemDisposed(object sender,EventArgs e)
        {
            // The item is cleared first, so the Dispose call below skips unhooking the item that
            // is already being disposed.
            this._MenuItem = null;
            this.Dispose();
        }
        
        public void UpdateUIElementDisplay()
        {
            if(!IsValid)
            {
                return;
            }
            _MenuItem.Enabled = _Cmd.Enabled;
            _MenuItem.Checked = _Cmd.Checked;
            _MenuItem.Visible = _Cmd.Visible;
            // An empty or null command text keeps the item's current text, because Strings.Len
            // returns 0 for null.
            if(Strings.Len(_Cmd.Text) > 0)
            {
                _MenuItem.Text = _Cmd.Text;
            }
        }
        
        private bool IsValid
        {
            get
            {
                if(_Cmd == null || _MenuItem == null)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
