namespace QuabeTro.Constable.Design.Editors
{
  /// <summary>
  /// Provides visual editors for the Constable designers.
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
