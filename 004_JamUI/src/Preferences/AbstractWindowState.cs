namespace Jam.UI.Preferences
{
    /// <summary>
    /// Win32 representation of Window's state
    /// </summary>
    public enum AbstractWindowState
    {
        /// <summary>
        /// The normal
        /// </summary>
        Normal = 0x0000,
        /// <summary>
        /// The minimized
        /// </summary>
        Minimized = 0x0001,
        /// <summary>
        /// The maximized
        /// </summary>
        Maximized = 0x0002
    }
}
