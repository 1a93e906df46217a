/*
 * Binds one command to one UI element and refreshes that element's display.
 */
namespace QuabeTro.Windows.Forms.CommandManagement
{
	public interface IUIElementAdapter
	{
		Command Command { get; }
		object UIElement { get; }
		void UpdateUIElementDisplay();
	}
}
