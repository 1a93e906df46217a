namespace QuabeTro.Design
{
    /// <summary>
    /// <para>Provides the QuabeTro framework basic design-time services such as type and
    /// instance management, persistence, etc.</para>
    /// </summary>
    /// <remarks>
    /// <para>Basic services provided by this framework are not specific to any UI representation. Therefore,
    /// this framework contains the required system services allowing rich clients to be built upon it
    /// without additional code requirements (persistence, code generation, type and instance management).</para>
    /// </remarks>
    internal sealed class NamespaceDoc
    {
        #region Private ctor

        /// <summary>
        /// Documentation holder for the namespace summary; the private constructor means it is
        /// never instantiated.
        /// </summary>
        private NamespaceDoc() {}

        #endregion
    }
}
