using System.Runtime.InteropServices;

/// <summary>
/// Provides access to keyboard state information by exposing Win32 methods.
/// </summary>
internal sealed class KeyboardHelper
{
  /// <summary>
  /// Declared with the name user32 and no extension; the system loader resolves it as user32.dll.
  /// </summary>
  [DllImport("user32")]
  private static extern short GetAsyncKeyState(int nVirtKey);

  private const int VK_SHIFT = 0x10;

  public static bool IsShiftPressed
  {
    // Any nonzero state counts as pressed, including the low bit that means the key was pressed
    // since the previous call.
    get { return GetAsyncKeyState(KeyboardHelper.VK_SHIFT) != 0; }
  }

  /// <summary>
  /// Constructor is intentionally private.
  /// </summary>
  private KeyboardHelper() : base()
  {
  }
}
