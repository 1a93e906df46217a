using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;

namespace QuabeTro.Windows.Forms.CommandManagement
{
    /// <summary>
    /// Binds one Command to one Button; the state it copies is Enabled, Visible and Text, while
    /// Checked is not copied.
    /// </summary>
    public class ButtonAdapter : IUIElementAdapter
    {
        private Button __Button;
        /// <summary>
        /// Setting this property moves the Click and Disposed handlers from the old button to the
        /// new one, so assigning null is all it takes to unhook.
        /// </summary>
        private Button _Button{
            get 
            { 
                return this.__Button; 
            }
            // The property setter is synchronized, so swapping handlers cannot interleave with
            // another call to this setter.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if(__Button != null)
                {
                    ((System.ComponentModel.Component)__Button).Disposed -= _Button_Disposed;
                    this.__Button.Click -= OnButtonClick;
                }
                this.__Button = value; 
                if(__Button != null)
                {
                    ((System.ComponentModel.Component)__Button).Disposed += _Button_Disposed;
                    this.__Button.Click += OnButtonClick;
                }
            }
        }
        private Command _Cmd;
        public class Factory : IUIElementAdapterFactory
        {
            IUIElementAdapter IUIElementAdapterFactory.CreateAdapter(Command cmd, object uiElement)
            {
                UIAdapterServices.CheckUIElementType(RuntimeHelpers.GetObjectValue(uiElement), typeof(Button));
                return new ButtonAdapter(cmd,(Button)uiElement);
            }
            public Type UIElementType
            {
                get{ return typeof(Button);}
            }
        }
        private ButtonAdapter(Command cmd,Button button)
        {
            this._Cmd = cmd;
            this._Button = button;
        }
        public void Dispose()
        {
            this._Cmd = null;
            // Going through the property setter detaches the handlers from the button being
            // released.
            this._Button = null;
        }
        public Command Command
        {
            get { return this._Cmd; }
        }
        public object UIElement
        {
            get{ return this._Button;}
        }
        private void OnButtonClick(object sender,EventArgs e)
        {
            this._Cmd.Execute();
        }
        private void _Button_Disposed(object sender, EventArgs e)
        {
            // Button disposal releases the adapter, so a later UpdateUIElementDisplay does
            // nothing.
            this.Dispose();
        }
        public void UpdateUIElementDisplay()
        {
            if(!IsValid)
            {
                return;
            }
            this._Button.Enabled = this._Cmd.Enabled;
            this._Button.Visible = this._Cmd.Visible;
            // Command.Text returns the same field as _Cmd, so null or empty text leaves the button
            // caption unchanged.
            if(Strings.Len(this.Command.Text) > 0)
            {
                this._Button.Text = this.Command.Text;
            }
        }
        private bool IsValid
        {
            get
            {
                if(this._Cmd == null || this._Button == null)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
