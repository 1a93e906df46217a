/*
 * Declares a view that holds an authorization policy and exposes an object of view properties.
 */
using QuabeTro.Constable;

namespace QuabeTro.Constable.Design
{
	public interface IPolicySimulationView
	{
		AuthorizationPolicy Policy
		{
			get;
			set;
		}

		object ViewProperties
		{
			get;
		}
	}
}
