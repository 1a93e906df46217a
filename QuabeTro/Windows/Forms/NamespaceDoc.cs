namespace QuabeTro.Windows.Forms
{
    /// <summary>
    /// <para>Provides <strong>QuabeTro</strong>-specific extensions to the Windows Forms namespace.</para>
    /// </summary>
    /// <remarks>
    /// The extensions are mostly used in the QuabeTro and QuabeTro.Design namespaces to provide
    /// Windows Forms extensions missing from the .NET Framework.
    /// </remarks>
    internal sealed class NamespaceDoc
    {
        /// <summary>
        /// Documentation holder only; the private constructor keeps it from being instantiated.
        /// </summary>
        private NamespaceDoc() {}
    }
}
