using System;

/// <summary>
/// Defines literal names for various constable design entities.
/// </summary>
internal sealed class Names
{
  /// <summary>
  /// Defines literal names for various property names.
  /// </summary>
  internal sealed class Properties
  {
    /// <summary>
    /// Constructor is intentionally private.
    /// </summary>
    private Properties() : base() { }

    // System objects
    public const string IsEnabled = "IsEnabled";
    public const string IsVisible = "IsVisible";
    /// <summary>
    /// Used when loading fallback objects: the stored value under this key is moved to OriginalType
    /// so it is kept. Keys are case-sensitive and must match the stored property names exactly.
    /// </summary>
    public const string Type = "Type";
    public const string OriginalType = "OriginalType";
  }

  /// <summary>
  /// Constructor is intentionally private.
  /// </summary>
  private Names() : base() { }
}
