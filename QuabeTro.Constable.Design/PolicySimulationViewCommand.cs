/*
 * Command that carries a simulation view, built with or without a component container, so the view
 * can be read back from the command.
 */
using QuabeTro.Windows.Forms.CommandManagement;
using System.ComponentModel;

namespace QuabeTro.Constable.Design
{
	internal class PolicySimulationViewCommand : Command
	{
		IPolicySimulationView _view;
		public PolicySimulationViewCommand( IContainer container, IPolicySimulationView view ) : base( container )
		{
			_view = view;
		}

		/// <summary>
		/// Delegates to the main constructor, passing a null container to the base Command.
		/// </summary>
		public PolicySimulationViewCommand( IPolicySimulationView view ) : this( null, view )
		{
		}

		public IPolicySimulationView PolicySimulationView
		{
			get { return _view; }
		}
	}
}
