/*
 * Receives exceptions thrown while a command executes, passed up the ownership chain.
 */
using System;

namespace QuabeTro.Windows.Forms.CommandManagement
{
	public interface IExecuteExceptionHandler
	{
		void HandleExecuteException(Exception ex);
	}
}
