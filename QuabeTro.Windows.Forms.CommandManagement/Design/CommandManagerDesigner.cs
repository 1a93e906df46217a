/*
 * Design-time support for a CommandManager component. Initialize subscribes to the host's
 * component-change events, Dispose unsubscribes them, and the adding notification is used to
 * refuse a second CommandManager in the same container. A single designer verb walks every Command
 * in the container. Through the event-binding service it gives each command's CommandExecuted
 * event a handler named after the command's site, and leaves commands that already have a handler
 * alone.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.VisualBasic;

namespace QuabeTro.Windows.Forms.CommandManagement.Design
{
    public class CommandManagerDesigner : ComponentDesigner
    {
        private IComponentChangeService _changeService;
        private DesignerVerbCollection _verbs;
        
        public CommandManagerDesigner()
            : base()
        {
            // The verb collection is built once here and returned unchanged by Verbs; its one verb
            // runs OnAddEventsVerb.
            _verbs = new DesignerVerbCollection(new DesignerVerb[1]{new DesignerVerb("Wire command event handlers...",OnAddEventsVerb)});
        }
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The service can be unavailable, so subscriptions happen only when it was found;
            // Dispose checks the same field before unsubscribing.
            _changeService = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
            if(_changeService != null)
            {
                _changeService.ComponentAdding += OnComponentAdding;
                _changeService.ComponentAdded += OnComponentAdded;
                _changeService.ComponentChanged += OnComponentChanged;
            }
        }
        private void OnComponentChanged(object sender,ComponentChangedEventArgs e)
        {
        }

        private void OnComponentAdding(object sender,ComponentEventArgs e)
        {
            // This designer belongs to a manager already in the container, so any further
            // CommandManager is rejected by throwing from the adding notification.
            if(e.Component is CommandManager)
            {
                throw new InvalidOperationException("Only one instance of " + typeof(CommandManager).FullName + " can be added to a container.");
            }
        }
        private void OnComponentAdded(object sender,ComponentEventArgs e)
        {
        }
        
        /// <summary>
        /// Checks in order for the binding service, at least one command, and user confirmation,
        /// and returns after a message box if any check fails. Only then are handlers wired, one
        /// command at a time.
        /// </summary>
        private void OnAddEventsVerb(object sender,EventArgs e)
        {
            System.Collections.ArrayList cmds;
            IEventBindingService eventBinder = (IEventBindingService)GetService(typeof(IEventBindingService));
            if(eventBinder == null)
            {
                Interaction.MsgBox("The required service is not available.",MsgBoxStyle.Exclamation,null);
                return;
            }
            cmds = GetCommandComponents();
            if(cmds == null || cmds.Count == 0)
            {
                Interaction.MsgBox("No commands are defined. Select the CommandManager component and click the Commands property to define new commands.",MsgBoxStyle.Information,MsgBoxTitle);
                return;
            }
            if(Interaction.MsgBox("The CommandExecuted event handlers will be generated for all defined commands (existing handlers won't be affected).\r\n\r\nDo you wish to continue?",MsgBoxStyle.OkCancel | MsgBoxStyle.Question,MsgBoxTitle) != MsgBoxResult.Ok)
            {
                return;
            }
            foreach(Command cmd in cmds)
            {
                WireCommandExecutedEvent(eventBinder,cmd);
            }
        }
        /// <summary>
        /// Returns all commands in the same container as the component
        /// </summary>
        private System.Collections.ArrayList GetCommandComponents()
        {
            System.Collections.ArrayList cmds = new System.Collections.ArrayList();
            // Only components sited in the manager's own container are scanned, and anything that
            // is not a Command is skipped.
            foreach(IComponent cmp in base.Component.Site.Container.Components)
            {
                if(cmp is Command)
                {
                    cmds.Add(cmp);
                }
            }
            return cmds;
        }
        private void WireCommandExecutedEvent(IEventBindingService eventBinder,Command cmd)
        {
            Type cmdType = cmd.GetType();
            PropertyDescriptor prop;
            EventDescriptor foundEvent = null;
            string handlerName;
            // The event is found by a case-insensitive name match through TypeDescriptor, so a
            // command type with no CommandExecuted event is skipped silently.
            foreach(System.ComponentModel.EventDescriptor evt in TypeDescriptor.GetEvents(cmdType))
            {
                if(Strings.StrComp(evt.Name,"CommandExecuted",CompareMethod.Text) == 0 )
                {
                    foundEvent = evt;
                    break;
                }
            }
            if(foundEvent == null)
            {
                return;
            }
            // The event-binding service exposes the event as a string property that holds the
            // handler method name; setting that string is what binds the handler.
            prop = eventBinder.GetEventProperty(foundEvent);
            // A command whose event is already bound, under any name, is left as it is.
            if(prop == null || !String.IsNullOrEmpty(prop.GetValue(cmd) as string))
            {
                return;
            }
            // For example, a command sited as cmdSave gets cmdSave_CommandExecuted.
            handlerName = cmd.Site.Name + "_CommandExecuted";
            prop.SetValue(cmd,handlerName);
        }
        private string MsgBoxTitle
        {
            // Used as the message box caption: the simple name of the assembly that contains this
            // designer.
            get { return GetType().Module.Assembly.GetName().Name;}
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(disposing)
            {
                if(_changeService != null)
                {
                    _changeService.ComponentAdding -= OnComponentAdding;
                    _changeService.ComponentAdded -= OnComponentAdded;
                    _changeService.ComponentChanged -= OnComponentChanged;
                }
            }
        }
        private CommandManager Manager
        {
            get { return (CommandManager)Component;}
        }
        public override DesignerVerbCollection Verbs
        {
            get { return _verbs;}
        }
    }
}
