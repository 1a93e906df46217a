/*
 * Delegate for ExecuteException, whose arguments let handlers mark an error handled.
 */
namespace QuabeTro.Windows.Forms.CommandManagement
{
	public delegate void ExecuteExceptionEventHandler(object sender, ExecuteExceptionEventArgs e);
}
