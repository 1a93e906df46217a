using System.Windows.Forms;

namespace QuabeTro.Design.Controls
{
	/// <summary>
	/// TreeView that raises EnterPressed, with any modifiers, and EscapePressed instead of running
	/// the default dialog-key handling.
	/// </summary>
	public class KeyboardDrivenTreeView : TreeView
	{
		public event KeyEventHandler EnterPressed;
		public event KeyEventHandler EscapePressed;

		protected override bool ProcessDialogKey( Keys keyData )
		{
			Keys keyCode = keyData & Keys.KeyCode;
			if( keyCode == Keys.Enter || keyData == Keys.Escape )
			{
				KeyEventArgs eventArgs = new KeyEventArgs( keyData );
				// A handler that sets Handled to false lets the key go on to the form.
				eventArgs.Handled = true;
				KeyEventHandler handler = ( keyCode == Keys.Enter ) ? this.EnterPressed : this.EscapePressed;
				if( handler != null )
					handler( this, eventArgs );
				return eventArgs.Handled;
			}

			return base.ProcessDialogKey( keyData );
		}
	}
}
