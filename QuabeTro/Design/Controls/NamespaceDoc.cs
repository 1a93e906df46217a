namespace QuabeTro.Design.Controls
{
    /// <summary>
    /// <para>Provides user-interface components commonly used in QuabeTro framework
    /// design-time based applications.</para>
    /// </summary>
    internal sealed class NamespaceDoc
    {
        #region Private ctor

        /// <summary>
        /// Documentation holder only; never instantiated.
        /// </summary>
        private NamespaceDoc() {}

        #endregion
    }
}
