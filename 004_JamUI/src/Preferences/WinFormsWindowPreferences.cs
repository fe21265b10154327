namespace Jam.UI.Preferences
{
    using System.Drawing;
    using System.Windows.Forms;
    
    using Jam.Reflection;

    /// <summary>
    /// Persists the last window position and size when the window closes.
    /// Then restores the window's state and location when the window opens again.
    /// Implemented as a singleton.
    /// </summary>
    public class WinFormsWindowPreferences : WindowPreferences
    {
        /// <summary>
        /// Created once per type; the constructor registers the shared setting before any load or
        /// save.
        /// </summary>
        private static readonly WinFormsWindowPreferences cInstance = new WinFormsWindowPreferences();

        private WinFormsWindowPreferences()
        {
            InitWindowPreferences();
        }

        public static void LoadWindowLocation(Form pFormsWindow)
        {
            cInstance.LoadWindowLocation();
            ApplyWindowLocationToWindow(pFormsWindow);
        }

        public static void LoadWindowLocation(Form pFormsWindow, string pWindowId)
        {
            cInstance.LoadWindowLocation(pWindowId);
            ApplyWindowLocationToWindow(pFormsWindow);
        }

        /// <summary>
        /// Order matters: shrink first so MoveIntoView uses the clamped size, then assign bounds
        /// before the state so the normal bounds are kept behind the maximised window.
        /// </summary>
        private static void ApplyWindowLocationToWindow(Form pFormsWindow)
        {
            if (cInstance.WindowLocation == null)
            {
                // With nothing stored, the form's own bounds are used, still passed through the
                // clamping below.
                cInstance.WindowLocation = CreateWindowLocation(pFormsWindow);
            }

            cInstance.SizeToFit();
            cInstance.MoveIntoView();

            // Apply the location to the window.
            pFormsWindow.Top = cInstance.WindowLocation.WindowTop;
            pFormsWindow.Left = cInstance.WindowLocation.WindowLeft;
            pFormsWindow.Height = cInstance.WindowLocation.WindowHeight;
            pFormsWindow.Width = cInstance.WindowLocation.WindowWidth;

            // Only maximised is restored; a saved minimised state opens as normal.
            if (cInstance.WindowLocation.WindowState == AbstractWindowState.Maximized)
            {
                pFormsWindow.WindowState = FormWindowState.Maximized;
            }
        }

        public static void SaveWindowLocation(Form pFormsWindow)
        {
            WindowLocation location = CreateWindowLocation(pFormsWindow);
            WindowPreferences.SaveWindowLocation(location);
        }

        public static void SaveWindowLocation(Form pFormsWindow, string pWindowId)
        {
            WindowLocation location = CreateWindowLocation(pFormsWindow);
            WindowPreferences.SaveWindowLocation(location, pWindowId);
        }

        /// <summary>
        /// Non-normal forms report RestoreBounds, so the saved size is the one the form returns to
        /// when restored.
        /// </summary>
        private static WindowLocation CreateWindowLocation(Form pFormsWindow)
        {
            var location = new WindowLocation();

            // When maximising or minimising a window, these properties display misleading values, so show a sensible default.
            if (pFormsWindow.WindowState != FormWindowState.Normal)
            {
                location.WindowTop = pFormsWindow.RestoreBounds.Top;
                location.WindowLeft = pFormsWindow.RestoreBounds.Left;
                location.WindowHeight = pFormsWindow.RestoreBounds.Height;
                location.WindowWidth = pFormsWindow.RestoreBounds.Width;
            }
            else
            {
                location.WindowTop = pFormsWindow.Top;
                location.WindowLeft = pFormsWindow.Left;
                location.WindowHeight = pFormsWindow.Height;
                location.WindowWidth = pFormsWindow.Width;
            }

            // Save window state using Windows Forms types.
            location.WindowState = (AbstractWindowState)pFormsWindow.WindowState;

            return location;
        }

        protected override sealed void SizeToFit()
        {
            // VirtualScreen covers all monitors together, so a window may still span the gap
            // between mismatched monitors.
            Rectangle virtualScreen = SystemInformation.VirtualScreen;

            if (WindowLocation.WindowHeight > virtualScreen.Height)
            {
                WindowLocation.WindowHeight = virtualScreen.Height;
            }

            if (WindowLocation.WindowWidth > virtualScreen.Width)
            {
                WindowLocation.WindowWidth = virtualScreen.Width;
            }
        }

        protected override sealed void MoveIntoView()
        {
            Rectangle virtualScreen = SystemInformation.VirtualScreen;

            // Window must at least display its upper half.
            if (WindowLocation.WindowTop + WindowLocation.WindowHeight/2 > virtualScreen.Height)
            {
                // The middle of the window is lower than the user's virtual screen, so move the window up.
                WindowLocation.WindowTop = virtualScreen.Height - WindowLocation.WindowHeight;
            }
            if (WindowLocation.WindowLeft + WindowLocation.WindowWidth/2 > virtualScreen.Width)
            {
                // The middle of the window is further right than the user's virtual screen, so move the window left.
                WindowLocation.WindowLeft = virtualScreen.Width - WindowLocation.WindowWidth;
            }
            // Runs after the pull-back, so an oversized shift leaves the top at 0; the reset
            // targets 0, not the virtual screen's own top.
            if (WindowLocation.WindowTop < virtualScreen.Top)
            {
                WindowLocation.WindowTop = 0;
            }
            if (WindowLocation.WindowLeft < virtualScreen.Left)
            {
                WindowLocation.WindowLeft = 0;
            }
        }    
    }
}
