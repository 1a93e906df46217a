namespace QuabeTro.Constable.Design.Views
{
  /// <summary>
  /// Provides custom views for the Constable designers.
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
