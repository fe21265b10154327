/*
 * Choices for how many event log entries to load, each tagged with a localized description key.
 */
using Jam.ComponentModel;

namespace Jam.UI.Logging
{
    /// <summary>
    /// Types of event log loading sizes
    /// </summary>
    public enum LogLoadSize
    {
        [LocalizedDescription("LogLoadSizeVerySmall")] VerySmall = 1000,
        [LocalizedDescription("LogLoadSizeSmall")] Small = 2500,
        [LocalizedDescription("LogLoadSizeMedium")] Medium = 25000,
        [LocalizedDescription("LogLoadSizeLarge")] Large = 50000,
        /// <summary>
        /// Full is -1, the only negative member, unlike the counts above.
        /// </summary>
        [LocalizedDescription("LogLoadSizeFull")] Full = -1
    }
}
