/*
 * Delegate signature for command events carrying a CommandEventArgs.
 */
namespace QuabeTro.Windows.Forms.CommandManagement
{
	public delegate void CommandEventHandler(object sender, CommandEventArgs e);
}
