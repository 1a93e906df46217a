using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using QuabeTro.Windows.Forms.CommandManagement;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The command manager as the designer uses it: one command bound to a menu item, a toolbar
	/// button and a form button.
	/// </summary>
	public class CommandManagerTests
	{
		[Fact]
		public void BoundElementsExecuteAndFollowTheCommandState()
		{
			UiThread.Run(delegate
			{
				using (Form form = new Form())
				using (CommandManager manager = new CommandManager())
				{
					Command command = new Command();
					MenuItem menuItem = new MenuItem("&Do");
					ToolBar toolBar = new ToolBar();
					ToolBarButton toolBarButton = new ToolBarButton("Do");
					toolBar.Buttons.Add(toolBarButton);
					Button button = new Button();
					form.Controls.Add(toolBar);
					form.Controls.Add(button);
					// As in designer code: the toolbar button's adapter finds its toolbar in EndInit.
					((ISupportInitialize)manager).BeginInit();
					manager.SetCommand(menuItem, command);
					manager.SetCommand(toolBarButton, command);
					manager.SetCommand(button, command);
					((ISupportInitialize)manager).EndInit();
					form.Show();

					int executed = 0;
					command.CommandExecuted += delegate { executed++; };
					button.PerformClick();
					menuItem.PerformClick();
					toolBar.GetType().GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(toolBarButton) });
					Assert.Equal(3, executed);

					command.Enabled = false;
					Application.RaiseIdle(EventArgs.Empty);
					Assert.False(menuItem.Enabled);
					Assert.False(toolBarButton.Enabled);
					Assert.False(button.Enabled);
				}
			});
		}

		[Fact]
		public void HandledExecuteExceptionGoesNoFurther()
		{
			UiThread.Run(delegate
			{
				using (CommandManager manager = new CommandManager())
				{
					Command command = new Command();
					manager.Commands.Add(command);
					InvalidOperationException thrown = new InvalidOperationException("boom");
					command.CommandExecuted += delegate { throw thrown; };
					Exception seen = null;
					manager.ExecuteException += delegate(object sender, ExecuteExceptionEventArgs e)
					{
						seen = e.Exception;
						e.Handled = true;
					};
					command.Execute();
					Assert.Same(thrown, seen);

					// So do errors of a command in a collection the manager is given later.
					seen = null;
					manager.Commands = new CommandCollection();
					manager.Commands.Add(command);
					command.Execute();
					Assert.Same(thrown, seen);
				}
			});
		}
	}
}
