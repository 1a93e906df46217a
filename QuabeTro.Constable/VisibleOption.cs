namespace QuabeTro.Constable
{
	/// <summary>
	/// Which rules to return by their IsVisible flag.
	/// </summary>
	public enum VisibleOption
	{
		/// <summary>Visible and invisible rules.</summary>
		Loose,
		/// <summary>Visible rules only.</summary>
		Visible
	}
}
