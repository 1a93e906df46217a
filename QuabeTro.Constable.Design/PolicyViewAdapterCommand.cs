/*
 * Command that carries a view adapter, built with or without a component container, so the adapter
 * can be read back from the command.
 */
using QuabeTro.Windows.Forms.CommandManagement;
using System.ComponentModel;
using QuabeTro.Constable.Design.Views;

namespace QuabeTro.Constable.Design
{
	internal class PolicyViewAdapterCommand : Command
	{
		PolicyViewAdapter _view;
		public PolicyViewAdapterCommand( IContainer container, PolicyViewAdapter view ) : base( container )
		{
			_view = view;
		}

		/// <summary>
		/// Delegates to the main constructor, passing a null container to the base Command.
		/// </summary>
		public PolicyViewAdapterCommand( PolicyViewAdapter view ) : this( null, view )
		{
		}

		public PolicyViewAdapter PolicyViewAdapter
		{
			get { return _view; }
		}
	}
}
