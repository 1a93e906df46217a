/*
 * Binds one Windows Forms Button to one Command. The nested Factory checks the element type and
 * builds the adapter, and the constructor hooks the button's Click and Disposed events. A click
 * runs Command.Execute, and UpdateUIElementDisplay copies the command's Enabled, Visible and
 * non-empty Text onto the button. Dispose clears the command and, through the HookedButton setter,
 * unhooks the button. The button's own Disposed event also calls Dispose, so a disposed button
 * stops driving the command.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;

namespace QuabeTro.Windows.Forms.CommandManagement
{
    public class ButtonAdapter : IUIElementAdapter
    {
        private Button _button;
        /// <summary>
        /// Every assignment goes through this setter, so handlers come off the old button before
        /// they go onto the new one. Assigning null only detaches them, and reassigning the same
        /// button still leaves one handler of each kind. The setter is synchronized on the adapter
        /// instance, so two assignments cannot interleave their unhook and rehook steps.
        /// </summary>
        private Button HookedButton{
            get 
            { 
                return this._button; 
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if(_button != null)
                {
                    _button.Disposed -= OnButtonDisposed;
                    this._button.Click -= OnButtonClick;
                }
                this._button = value; 
                if(_button != null)
                {
                    _button.Disposed += OnButtonDisposed;
                    this._button.Click += OnButtonClick;
                }
            }
        }
        private Command _command;
        public class Factory : IUIElementAdapterFactory
        {
            IUIElementAdapter IUIElementAdapterFactory.CreateAdapter(Command cmd, object uiElement)
            {
                UIAdapterServices.CheckUIElementType(uiElement, typeof(Button));
                return new ButtonAdapter(cmd,(Button)uiElement);
            }
            public Type UIElementType
            {
                get{ return typeof(Button);}
            }
        }
        private ButtonAdapter(Command cmd,Button button)
        {
            this._command = cmd;
            this.HookedButton = button;
        }
        public void Dispose()
        {
            this._command = null;
            this.HookedButton = null;
        }
        public Command Command
        {
            get { return this._command; }
        }
        public object UIElement
        {
            get{ return this.HookedButton;}
        }
        private void OnButtonClick(object sender,EventArgs e)
        {
            this._command.Execute();
        }
        private void OnButtonDisposed(object sender, EventArgs e)
        {
            this.Dispose();
        }
        public void UpdateUIElementDisplay()
        {
            if(!IsValid)
            {
                return;
            }
            this.HookedButton.Enabled = this._command.Enabled;
            this.HookedButton.Visible = this._command.Visible;
            // Command.Text returns the same field as _command, so null or empty text leaves the button
            // caption unchanged.
            if(Strings.Len(this.Command.Text) > 0)
            {
                this.HookedButton.Text = this.Command.Text;
            }
        }
        /// <summary>
        /// False once Dispose has cleared either reference, or when the factory was given a null
        /// element; display updates then do nothing.
        /// </summary>
        private bool IsValid
        {
            get
            {
                if(this._command == null || this.HookedButton == null)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
