namespace QuabeTro.Design
{
	/// <summary>
	/// Obtains information about a design application host.
	/// </summary>
	public interface IDesignApplicationHost
	{
		/// <summary>
		/// Gets a value indicating whether the application can exit.
		/// </summary>
		bool CanExit
		{
			// Callers should check this before calling Exit.
			get;
		}

		/// <summary>
		/// Gets a displayable application exit menu item caption.
		/// </summary>
		string ExitMenuCaption
		{
			get;
		}

		/// <summary>
		/// Executes the application exit.
		/// </summary>
		void Exit();
	}
}
