using DColor = System.Drawing.Color;
namespace QuabeTro.Design
{
	/// <summary>
	/// Gets a custom display for instances.
	/// </summary>
	public interface ICustomInstanceEntryDisplay
	{
		/// <summary>
		/// Flags that tell the caller which of the following properties are meant to override the
		/// default display.
		/// </summary>
		InstanceEntryDisplayProperties UsedProperties
		{
			get;
		}

		string Text
		{
			get;
		}

		int ImageIndex
		{
			get;
		}

		int SelectedImageIndex
		{
			get;
		}

		DColor ForeColor
		{
			get;
		}

		DColor BackColor
		{
			get;
		}
	}
}
