namespace QuabeTro.Constable.Design.Persistence
{
  /// <summary>
  /// Provides persistence for the constable policies.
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
