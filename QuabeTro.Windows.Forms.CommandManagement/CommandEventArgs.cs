/*
 * Event data that carries the Command an event is about; the constructor rejects null, so handlers
 * can rely on Command being set.
 */
namespace QuabeTro.Windows.Forms.CommandManagement
{
    public class CommandEventArgs : System.EventArgs
    {
        private Command _command;
        
        public CommandEventArgs(Command cmd)
        {
            if(cmd == null)
            {
                throw new System.ArgumentNullException("cmd");
            }
            _command = cmd;
        }
        
        public Command Command
        {
            get{ return _command;}
        }
    }
}
