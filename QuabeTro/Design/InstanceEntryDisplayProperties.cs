using System;

namespace QuabeTro.Design
{
	/// <summary>
	/// Specifies values to be used when customizing the display of an instance.
	/// </summary>
	[Flags]
	public enum InstanceEntryDisplayProperties
	{
		None = 0x00,
		Text = 0x01,
		ImageIndex = 0x02,
		SelectedImageIndex = 0x04,
		ForeColor = 0x08,
		BackColor = 0x10,
		/// <summary>
		/// All sets bits beyond the five defined flags, so compare it with equality rather than as
		/// a union of the known flags.
		/// </summary>
		All = 0xFF
	};
}
