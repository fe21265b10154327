using System;
using System.Windows;

namespace Jam.UI.Windows
{
    /// <summary>
    /// Provides common features used for a usual main application window. 
    /// </summary>
    [Obsolete("Use Window class instead. (18.08.15")]
    public class AbstractMainWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractMainWindow" /> class.
        /// </summary>
        public AbstractMainWindow()
        {
            Closing += OnClosing;
            Initialized += OnInitialized;
        }

        private void OnInitialized(object pSender, EventArgs pEventArgs)
        {
            // The window location is restored on initialization and saved on closing only while
            // ReflectionUtils.Settings is non-null.
            if (Reflection.ReflectionUtils.Settings != null) {
                Preferences.WPFWindowPreferences.LoadWindowLocation(this);
            }
        }

        private void OnClosing(object pSender, System.ComponentModel.CancelEventArgs pEventArgs)
        {
            if (Reflection.ReflectionUtils.Settings != null) {
                Preferences.WPFWindowPreferences.SaveWindowLocation(this);
            }
        }
    }
}
