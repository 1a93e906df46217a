/*
 * Declares a control that receives the design host on activation, adds context commands, exposes
 * its own command manager and holds a policy document.
 */
using QuabeTro.Constable.Design.Persistence;
using QuabeTro.Windows.Forms.CommandManagement;

namespace QuabeTro.Constable.Design
{
	public interface IPolicyDesignContextControl
	{  
		void ContextActivated( IPolicyDesignHost host );
        
		void AddContextCommands();

		PolicyDocument PolicyDocument
		{
			get;
			set;
		}

		CommandManager GetContextCommandManager();

		void ContextDeactivated();
	}
}
