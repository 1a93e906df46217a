/*
 * A list box that raises its own events for plain Enter and Escape and lets the handler decide
 * whether the key is consumed or goes on to the default dialog handling.
 */
using System.Windows.Forms;

using QuabeTro.ComponentModel;

namespace QuabeTro.Design.Controls
{
	public class KeyboardDrivenListBox : ListBox
	{
		public event KeyEventHandler EnterPressed;
		public event KeyEventHandler EscapePressed;

		/// <summary>
		/// Only an exact match to the bare key is caught, so modified keys pass through. Handled is
		/// preset to true, and clearing it sends the key on to base processing.
		/// </summary>
		protected override bool ProcessDialogKey( Keys keyData )
		{
			if( keyData == Keys.Enter )
			{
				KeyEventArgs eventArgs = new KeyEventArgs( keyData );
				eventArgs.Handled = true;
				OnEnterPressed( eventArgs );
				return eventArgs.Handled || base.ProcessDialogKey( keyData );
			}
			else if( keyData == Keys.Escape )
			{
				KeyEventArgs eventArgs = new KeyEventArgs( keyData );
				eventArgs.Handled = true;
				OnEscapePressed( eventArgs );
				return eventArgs.Handled || base.ProcessDialogKey( keyData );
			}
		
			return base.ProcessDialogKey( keyData );
		}

		protected virtual void OnEnterPressed( KeyEventArgs e )
		{
			if( this.EnterPressed != null )
				this.EnterPressed( this, e );
		}

		protected virtual void OnEscapePressed( KeyEventArgs e )
		{
			if( this.EscapePressed != null )
				EscapePressed( this, e );
		}
	}
}
