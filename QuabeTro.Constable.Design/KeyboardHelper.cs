using System.Windows.Forms;

/// <summary>
/// Provides access to keyboard state information.
/// </summary>
internal sealed class KeyboardHelper
{
  public static bool IsShiftPressed
  {
    get { return (Control.ModifierKeys & Keys.Shift) == Keys.Shift; }
  }

  /// <summary>
  /// Constructor is intentionally private.
  /// </summary>
  private KeyboardHelper() : base()
  {
  }
}
