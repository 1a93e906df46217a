/*
 * Menu item that keeps the design form it was built for, so code that holds the item can get that
 * form back.
 */
using System.Windows.Forms;
using QuabeTro.Constable.Design.Forms;

namespace QuabeTro.Constable.Design
{
	internal class PolicyDesignFormWindowMenuItem : MenuItem
	{
		PolicyDesignForm _form;
		public PolicyDesignFormWindowMenuItem( PolicyDesignForm form, string text ) : base( text )
		{
			_form = form;
		}

		public PolicyDesignForm PolicyDesignForm
		{
			get { return _form; }
		}
	}
}
