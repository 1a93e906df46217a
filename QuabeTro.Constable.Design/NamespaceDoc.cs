namespace QuabeTro.Constable.Design
{
  /// <summary>
  /// Provides design-time components for designer hosts.
  /// </summary>
  [System.Runtime.CompilerServices.CompilerGenerated]
  sealed class NamespaceDoc
  {
    /// <summary>
    /// Holds only the namespace summary and is never created.
    /// </summary>
    private NamespaceDoc() { }
  }
}
