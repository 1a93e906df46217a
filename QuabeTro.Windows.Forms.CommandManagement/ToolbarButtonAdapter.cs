/*
 * Binds one ToolBarButton to one Command. A ToolBarButton has no click event of its own, so the
 * adapter listens to ButtonClick on the owning ToolBar and runs the command only when the clicked
 * button is the adapted one. The toolbar is found from the button's Parent in
 * ISupportInitialize.EndInit, so the adapter stays inactive until that call. Disposing either the
 * toolbar or the command disposes the adapter, which unhooks both. UpdateUIElementDisplay copies
 * Enabled and Visible, Checked as Pushed for toggle buttons, and Text as the tooltip.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace QuabeTro.Windows.Forms.CommandManagement
{
	public class ToolbarButtonAdapter: IUIElementAdapter, ISupportInitialize
	{
       private ToolBar _toolbar;
       private Command _command;
        
       /// <summary>
       /// Assigning the toolbar first detaches the ButtonClick and Disposed handlers from the
       /// previous toolbar, so at most one toolbar feeds this adapter. Assigning null, as Dispose
       /// does, only detaches.
       /// </summary>
       private ToolBar HookedToolbar{

           get { return this._toolbar; }
           [MethodImpl(MethodImplOptions.Synchronized)]
           set
           {
               if(this._toolbar != null)
               {
                   _toolbar.Disposed -= UIElementDisposed;
                   this._toolbar.ButtonClick -= OnToolbarButtonClick;
               }
               this._toolbar = value;
               if(this._toolbar != null)
               {     
                   _toolbar.Disposed += UIElementDisposed;
                   this._toolbar.ButtonClick += OnToolbarButtonClick;
               }
           }
       }
       /// <summary>
       /// Watches the command's Disposed event too, sharing UIElementDisposed with the toolbar, so
       /// the adapter tears itself down when either side goes away.
       /// </summary>
       private Command HookedCommand{
           get { return this._command; }
           [MethodImpl(MethodImplOptions.Synchronized)]
           set
           {
               if(this._command != null)
               {
                   this._command.Disposed -= UIElementDisposed;
               }
               this._command = value;
               if(this._command != null)
               {
                   this._command.Disposed += UIElementDisposed;
               }
           }
       }
       private ToolBarButton _button;
       
       public class Factory: IUIElementAdapterFactory
       {
       
            IUIElementAdapter IUIElementAdapterFactory.CreateAdapter(Command cmd, object uiElement)
            {
                UIAdapterServices.CheckUIElementType(uiElement, typeof(ToolBarButton));
                return new ToolbarButtonAdapter(cmd,(ToolBarButton)uiElement);
            }
            
            public Type UIElementType
            {
                get{ return typeof(ToolBarButton);}
            }
        }

        /// <summary>
        /// Leaves the command, toolbar and button null, so IsValid stays false for an instance made
        /// this way.
        /// </summary>
        public ToolbarButtonAdapter()
            : base()
        {
        }
        private ToolbarButtonAdapter(Command cmd,ToolBarButton button)
            : base()
        {
            this.HookedCommand = cmd;
            this._button = button;
        }
        
        public void Dispose()
        {
            this.HookedCommand = null;
            this.HookedToolbar = null;
            this.HookedCommand = null;
        }
        
        public Command Command
        {
            get
            {
                return this.HookedCommand;
            }
        }
        
        public object UIElement
        {
            get{ return this._button;}
        }
        
        public void UpdateUIElementDisplay()
        {
            if(!IsValid)
            {
                return;
            }
            this._button.Enabled = HookedCommand.Enabled;
            // Only toggle-style buttons receive the command's Checked state as Pushed; buttons of
            // other styles keep their current Pushed value.
            if(_button.Style == ToolBarButtonStyle.ToggleButton)
            {
                _button.Pushed = this.HookedCommand.Checked;
            }
            this._button.Visible = this.HookedCommand.Visible;
            // The command's Text goes to ToolTipText rather than to a caption, and a null or empty
            // text leaves the existing tooltip.
            if(Strings.Len(this.Command.Text) > 0)
            {
                this._button.ToolTipText = this.Command.Text;
            }
        }
        /// <summary>
        /// Handle the click event from the toolbar
        /// if the click is on the adapted toolbar button, executes the command.
        /// </summary>
        private void OnToolbarButtonClick(object sender,ToolBarButtonClickEventArgs e)
        {
            // Every button on the toolbar raises the same event, so this reference comparison
            // keeps clicks on other buttons from running this command.
            if(object.ReferenceEquals(e.Button, this._button))
            {
                this.HookedCommand.Execute();
            }
        }
        void ISupportInitialize.BeginInit()
        { 
        }
        void ISupportInitialize.EndInit()
        {
            if(_button != null)
            {
                // When the button has no parent, HookedToolbar becomes null and the adapter stays
                // invalid.
                this.HookedToolbar = _button.Parent;
            }
        }
        private bool IsValid
        {
            get
            {
                // All three are needed; before EndInit HookedToolbar is still null, so updates are
                // skipped.
                if(HookedCommand == null || HookedToolbar == null || _button == null)
                {
                    return false;
                }
                return true;
            }
        }
        private void UIElementDisposed(object sender,EventArgs e)
        {
            this.Dispose();
        }
    }
}
