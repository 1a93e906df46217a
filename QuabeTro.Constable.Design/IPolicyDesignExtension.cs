/*
 * Declares an extension that is initialized with a design host, holds a policy document and shuts
 * down.
 */
using QuabeTro.Constable.Design.Persistence;

namespace QuabeTro.Constable.Design
{
	public interface IPolicyDesignExtension
	{
		void Initialize( IPolicyDesignHost host );

		PolicyDocument PolicyDocument
		{
			get;
			set;
		}

		void ShutDown();
	}
}
