namespace Jam.UI.Preferences
{
    using System.Windows;
    using Jam.Reflection;

    /// <summary>
    /// Persists the last window position and size when the window closes.
    /// Then restores the window's state and location when the window opens again.
    /// Implemented as a singleton.
    /// </summary>
    public class WPFWindowPreferences : WindowPreferences
    {
        /// <summary>
        /// Created once per type; the constructor registers the shared setting before any load or
        /// save.
        /// </summary>
        private static readonly WPFWindowPreferences cInstance = new WPFWindowPreferences();

        private WPFWindowPreferences()
        {
            InitWindowPreferences();
        }
        
        public static void LoadWindowLocation(Window pWpfWindow)
        {
            cInstance.LoadWindowLocation();
            ApplyWindowLocationToWindow(pWpfWindow);
        }

        public static void LoadWindowLocation(Window pWpfWindow, string pWindowId)
        {
            cInstance.LoadWindowLocation(pWindowId);
            ApplyWindowLocationToWindow(pWpfWindow);
        }

        /// <summary>
        /// Order matters: shrink first so MoveIntoView works with the clamped size, then assign
        /// bounds before the state so the restored size applies when the window leaves the
        /// maximised state.
        /// </summary>
        private static void ApplyWindowLocationToWindow(Window pWpfWindow)
        {
            if (cInstance.WindowLocation == null)
            {
                // With nothing stored, the window's own bounds are used, still passed through the
                // clamping below.
                cInstance.WindowLocation = CreateWindowLocation(pWpfWindow);
            }

            cInstance.SizeToFit();
            cInstance.MoveIntoView();

            // Apply the location to the window.
            pWpfWindow.Top = cInstance.WindowLocation.WindowTop;
            pWpfWindow.Left = cInstance.WindowLocation.WindowLeft;
            pWpfWindow.Height = cInstance.WindowLocation.WindowHeight;
            pWpfWindow.Width = cInstance.WindowLocation.WindowWidth;

            // Only maximised is restored; a saved minimised state opens as normal.
            if (cInstance.WindowLocation.WindowState == AbstractWindowState.Maximized)
                {
                    pWpfWindow.WindowState = WindowState.Maximized;
                }
        }

        public static void SaveWindowLocation(Window pWpfWindow)
        {
            WindowLocation location = CreateWindowLocation(pWpfWindow);
            WindowPreferences.SaveWindowLocation(location);
        }

        public static void SaveWindowLocation(Window pWpfWindow, string pWindowId)
        {
            WindowLocation location = CreateWindowLocation(pWpfWindow);
            WindowPreferences.SaveWindowLocation(location, pWindowId);
        }

        /// <summary>
        /// Non-normal windows report their restore bounds, so the saved size is the one the window
        /// returns to. Truncation example: Left 100.7 is stored as 100.
        /// </summary>
        public static WindowLocation CreateWindowLocation(Window pWPFWindow)
        {
            var location = new WindowLocation();

            // When maximising or minimising a window, these properties display misleading values, so show a sensible default.
            if (pWPFWindow.WindowState != WindowState.Normal)
            {
                location.WindowTop = (int) pWPFWindow.RestoreBounds.Top;
                location.WindowLeft = (int) pWPFWindow.RestoreBounds.Left;
                location.WindowHeight = (int) pWPFWindow.RestoreBounds.Height;
                location.WindowWidth = (int) pWPFWindow.RestoreBounds.Width;
            }
            else
            {
                location.WindowTop = (int) pWPFWindow.Top;
                location.WindowLeft = (int) pWPFWindow.Left;
                location.WindowHeight = (int) pWPFWindow.Height;
                location.WindowWidth = (int) pWPFWindow.Width;
            }
            
            // Save window state using WPF types.
            // Can save the state directly since both enums are the same.
            location.WindowState = (AbstractWindowState)pWPFWindow.WindowState;

            return location;
        }

        protected override sealed void SizeToFit()
        {
            // Clamps to the whole virtual screen, spanning all monitors, not to one monitor.
            if (WindowLocation.WindowHeight > SystemParameters.VirtualScreenHeight)
            {
                WindowLocation.WindowHeight = (int) SystemParameters.VirtualScreenHeight;
            }

            if (WindowLocation.WindowWidth > SystemParameters.VirtualScreenWidth)
            {
                WindowLocation.WindowWidth = (int) SystemParameters.VirtualScreenWidth;
            }
        }

        protected override sealed void MoveIntoView()
        {
            // Worked example: screen height 1080, height 600, top 900; 900 + 300 > 1080, so top
            // becomes 480.
            if (WindowLocation.WindowTop + WindowLocation.WindowHeight/2 > SystemParameters.VirtualScreenHeight)
            {
                // The middle of the window is lower than the screen, so move the window up.
                WindowLocation.WindowTop = (int) (SystemParameters.VirtualScreenHeight - WindowLocation.WindowHeight);
            }

            if (WindowLocation.WindowLeft + WindowLocation.WindowWidth/2 > SystemParameters.VirtualScreenWidth)
            {
                // The middle of the window is further right than the screen, so move the window left.
                WindowLocation.WindowLeft = (int) (SystemParameters.VirtualScreenWidth - WindowLocation.WindowWidth);
            }

            // Checked after the pull-back, so a window taller than the screen still ends with a
            // non-negative top; note the reset is to 0, not to the virtual screen origin.
            if (WindowLocation.WindowTop < SystemParameters.VirtualScreenTop)
            {
                WindowLocation.WindowTop = 0;
            }

            if (WindowLocation.WindowLeft < SystemParameters.VirtualScreenLeft)
            {
                WindowLocation.WindowLeft = 0;
            }
        }    
    }
}
