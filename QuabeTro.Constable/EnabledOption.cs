namespace QuabeTro.Constable
{
	/// <summary>
	/// Which rules to return by their IsEnabled flag.
	/// </summary>
	public enum EnabledOption
	{
		/// <summary>Enabled and disabled rules; the caller shows the flag.</summary>
		Enabled,
		/// <summary>Enabled rules only.</summary>
		TrueOnly
	}
}
