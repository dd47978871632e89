namespace JaldaRel
{
    /// <summary>
    /// Windows Search, which indexes Outlook's items for its instant search.
    /// </summary>
    internal static class WSearch
    {
        /// <summary>How a rebuild of the Windows Search index ended.</summary>
        public enum EResult
        {
            /// <summary>
            /// Success is 0, the default of an unset EResult.
            /// </summary>
            Success,
            Cancelled,
            Failed
        }
    }
}
