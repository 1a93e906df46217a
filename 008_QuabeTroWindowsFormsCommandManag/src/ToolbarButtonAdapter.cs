using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace QuabeTro.Windows.Forms.CommandManagement
{
	/// <summary>
	/// Adapts a ToolBarButton. The button raises no click event of its own, so the adapter listens
	/// to its parent ToolBar and only becomes valid after EndInit resolves that toolbar.
	/// </summary>
	public class ToolbarButtonAdapter: IUIElementAdapter, ISupportInitialize
	{
       private ToolBar __Toolbar;
       private Command __Cmd;
        
       /// <summary>
       /// Replacing the toolbar moves the ButtonClick and Disposed handlers, and assigning null
       /// detaches them.
       /// </summary>
       private ToolBar _Toolbar{

           get { return this.__Toolbar; }
           [MethodImpl(MethodImplOptions.Synchronized)]
           set
           {
               if(this.__Toolbar != null)
               {
                   ((System.ComponentModel.Component)(__Toolbar)).Disposed -= UIElementDisposed;
                   this.__Toolbar.ButtonClick -= OnToolbarButtonClick;
               }
               this.__Toolbar = value;
               if(this.__Toolbar != null)
               {     
                   ((System.ComponentModel.Component)(__Toolbar)).Disposed += UIElementDisposed;
                   this.__Toolbar.ButtonClick += OnToolbarButtonClick;
               }
           }
       }
       /// <summary>
       /// The adapter also disposes itself when the command is disposed, through the same handler
       /// used for the toolbar.
       /// </summary>
       private Command _Cmd{
           get { return this.__Cmd; }
           [MethodImpl(MethodImplOptions.Synchronized)]
           set
           {
               if(this.__Cmd != null)
               {
                   this.__Cmd.Disposed -= UIElementDisposed;
               }
               this.__Cmd = value;
               if(this.__Cmd != null)
               {
                   this.__Cmd.Disposed += UIElementDisposed;
               }
           }
       }
       private ToolBarButton _Button;
       
       public class Factory: IUIElementAdapterFactory
       {
       
            IUIElementAdapter IUIElementAdapterFactory.CreateAdapter(Command cmd, object uiElement)
            {
                UIAdapterServices.CheckUIElementType(RuntimeHelpers.GetObjectValue(uiElement), typeof(ToolBarButton));
                return new ToolbarButtonAdapter(cmd,(ToolBarButton)uiElement);
            }
            
            public Type UIElementType
            {
                get{ return typeof(ToolBarButton);}
            }
        }

        /// <summary>
        /// Parameterless constructor for creation through ISupportInitialize; with no button the
        /// adapter stays invalid.
        /// </summary>
        public ToolbarButtonAdapter()
            : base()
        {
        }
        private ToolbarButtonAdapter(Command cmd,ToolBarButton button)
            : base()
        {
            this._Cmd = cmd;
            // The toolbar is unknown here; it is looked up from the button's parent in EndInit.
            this._Button = button;
        }
        
        public void Dispose()
        {
            this._Cmd = null;
            // Clearing the toolbar detaches its click and disposal handlers; clearing the command
            // detaches its Disposed handler.
            this._Toolbar = null;
            this._Cmd = null;
        }
        
        public Command Command
        {
            get
            {
                return this._Cmd;
            }
        }
        
        public object UIElement
        {
            get{ return this._Button;}
        }
        
        public void UpdateUIElementDisplay()
        {
            if(!IsValid)
            {
                return;
            }
            this._Button.Enabled = _Cmd.Enabled;
            // Pushed is only set for toggle buttons; other styles ignore the command's Checked
            // state.
            if(_Button.Style == ToolBarButtonStyle.ToggleButton)
            {
                _Button.Pushed = this._Cmd.Checked;
            }
            this._Button.Visible = this._Cmd.Visible;
            if(Strings.Len(this.Command.Text) > 0)
            {
                // Command text becomes the tooltip, not the caption; empty text keeps the existing
                // tooltip.
                this._Button.ToolTipText = this.Command.Text;
            }
        }
        /// <summary>
        /// Handle the click event from the toolbar
        /// if the click is on the adapted toolbar button, executes the command.
        /// </summary>
        private void OnToolbarButtonClick(object sender,ToolBarButtonClickEventArgs e)
        {
            // Every button on the toolbar raises this event, so only a click on this exact button
            // runs the command.
            if(object.ReferenceEquals(e.Button, this._Button))
            {
                this._Cmd.Execute();
            }
        }
        void ISupportInitialize.BeginInit()
        { 
        }
        void ISupportInitialize.EndInit()
        {
            if(_Button != null)
            {
                // When the button has no parent, _Toolbar becomes null and the adapter stays
                // invalid.
                this._Toolbar = _Button.Parent;
            }
        }
        private bool IsValid
        {
            get
            {
                // All three are needed; before EndInit _Toolbar is still null, so updates are
                // skipped.
                if(_Cmd == null || _Toolbar == null || _Button == null)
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
