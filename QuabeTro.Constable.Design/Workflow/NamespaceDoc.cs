namespace QuabeTro.Constable.Design.Workflow
{
  /// <summary>
  /// Contains the policy document workflow of the design environment.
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
