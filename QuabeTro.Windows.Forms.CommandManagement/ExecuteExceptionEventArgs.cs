/*
 * Event data pairing a required exception with a writable Handled flag; the flag starts at the
 * value given to the constructor, and handlers may change it.
 */
using System;

namespace QuabeTro.Windows.Forms.CommandManagement
{
    public class ExecuteExceptionEventArgs : EventArgs
    {
        private Exception _ex;
        private bool _handled;
        
        public ExecuteExceptionEventArgs(Exception ex,bool handled)
        {
            if(ex == null)
            {
                throw new ArgumentNullException("ex");
            }
            _ex = ex;
            _handled = handled;
        }
        public Exception Exception
        {
            get { return _ex;}
        }
        public bool Handled
        {
            get
            {
                return _handled;
            }
            set
            {
                _handled = value;
            }
        }
    }
}
