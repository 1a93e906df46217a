namespace QuabeTro.Constable.Design.TypeInfos
{
  /// <summary>
  /// Contains type info descriptions for the constable model classes.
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
