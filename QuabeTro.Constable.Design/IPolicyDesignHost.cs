/*
 * Declares what the design host offers to its extensions and context controls: a menu for each of
 * six top-level menu keys, plus its toolbar, status bar, window and command manager.
 */
using QuabeTro.Windows.Forms.CommandManagement;
using QuabeTro.Constable.Design.Forms;
using System.Windows.Forms;

namespace QuabeTro.Constable.Design
{
	public enum PolicyDesignHostMenuItem
	{
		File,
		Edit,
		View,
		Tools,
		Window,
		Help
	}

	public interface IPolicyDesignHost
	{
		MenuItem    GetHostMenu( PolicyDesignHostMenuItem item );
		ToolBar     HostToolBar
		{
			get;
		}

		StatusBar    HostStatusBar
		{
			get;
		}

		IWin32Window HostWindow
		{
			get;
		}

		CommandManager HostCommandManager
		{
			get;
		}
	}
}
