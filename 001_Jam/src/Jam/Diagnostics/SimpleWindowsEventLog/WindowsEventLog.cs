namespace Jam.Diagnostics.SimpleWindowsEventLog
{
    /// <summary>
    /// The Windows event log that the product writes its entries to.
    /// </summary>
    public static class WindowsEventLog
    {
        #region Properties

        /// <summary>
        /// The configured log name.
        /// </summary>
        public static string Log { get; set; } = "Application";

        /// <summary>
        /// The event source the entries are written under.
        /// </summary>
        public static string Source { get; set; } = "Jam";

        #endregion
    }
}
