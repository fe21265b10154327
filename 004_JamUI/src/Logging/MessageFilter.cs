/*
 * Three message filter levels, each tagged with a localized description key.
 */
using Jam.ComponentModel;

namespace Jam.UI.Logging
{
    /// <summary>
    /// Exposes this enum to COM callers.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum MessageFilter
    {
        [LocalizedDescriptionAttribute("MessageFilterAll")] All,
        [LocalizedDescriptionAttribute("MessageFilterWarningsErrors")] WarningsAndErrors,
        [LocalizedDescriptionAttribute("MessageFilterErrors")] Errors
    }
}
