/*
 * Creates adapters for one UI element type; CommandManager registers factories under
 * UIElementType.
 */
using System;

namespace QuabeTro.Windows.Forms.CommandManagement
{
	public interface IUIElementAdapterFactory
	{
		IUIElementAdapter CreateAdapter(Command cmd, object uiElement);
		Type UIElementType { get; }
	}
}
