namespace QuabeTro.Constable.Design.Fallback
{
  /// <summary>
  /// Contains the constable fallback objects used in a non-compiled mode, for the purpose of XML serialization.
  /// </summary>
  [System.Runtime.CompilerServices.CompilerGenerated]
  sealed class NamespaceDoc
  {
    /// <summary>
    /// Holds only the namespace summary for fallback objects and is never created.
    /// </summary>
    private NamespaceDoc() { }
  }
}
