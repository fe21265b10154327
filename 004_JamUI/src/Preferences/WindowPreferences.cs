namespace Jam.UI.Preferences
{
    using System;
    using System.Configuration;
    using Jam.Reflection;

    /// <summary>
    /// Persists the last window position and size when the window closes.
    /// Then restores the window's state and location when the window opens again.
    /// Implemented as a singleton.
    /// </summary>
    public abstract class WindowPreferences
    {
        /// <summary>
        /// These defaults are declared for subclasses; neither toolkit class shown reads them.
        /// </summary>
        protected const int cDefaultWindowWidth = 800;
        protected const int cDefaultWindowHeight = 600;
        protected const AbstractWindowState cDefaultWindowState = AbstractWindowState.Normal;

        private const string cWindowIdLocationSuffix = "Location";

        protected abstract void SizeToFit();
        protected abstract void MoveIntoView();

        protected WindowLocation WindowLocation { get; set; }

        /// <summary>
        /// Registers the shared setting under the type name, then reloads so the new property picks
        /// up any stored value.
        /// </summary>
        public void InitWindowPreferences()
        {
            ReflectionUtils.CreateAndAddSetting(typeof(WindowLocation).Name, typeof(WindowLocation), ReflectionUtils.UserSettings);
            ReflectionUtils.UserSettings.Reload();
        }
 
        protected WindowLocation LoadWindowLocation()
        {
            try
            {
                // Shared, unnamed slot used by every window that loads without an id.
                WindowLocation = (WindowLocation)ReflectionUtils.UserSettings[typeof(WindowLocation).Name];
            }
            catch (Exception)
            {
                // if the propery does not exist, then an exception is thrown.
                WindowLocation = null;
            }

            return WindowLocation;
        }

        protected WindowLocation LoadWindowLocation(string pWindowId)
        {
            try
            {
                // The id plus the "Location" suffix forms the setting name, so each id gets its
                // own slot, created on first use.
                WindowLocation = (WindowLocation)GetWindowSettingAndCreateIfNotExist(pWindowId + cWindowIdLocationSuffix);
            }
            catch (Exception)
            {
                // if the propery does not exist, then an exception is thrown.
                WindowLocation = null;
            }

            return WindowLocation;
        }

        /// <summary>
        /// Overwrites the shared slot and writes all user settings at once.
        /// </summary>
        public static void SaveWindowLocation(WindowLocation pWindowLocation)
        {
            // Set the window's current location to the settings.
            ReflectionUtils.UserSettings[typeof(WindowLocation).Name] = pWindowLocation;

            // save to isolated storage.
            ReflectionUtils.UserSettings.Save();
        }

        public static void SaveWindowLocation(WindowLocation pWindowLocation, string pWindowId)
        {
            // The setting must exist before assignment, otherwise the indexer throws for an
            // unknown name.
            GetWindowSettingAndCreateIfNotExist(pWindowId + cWindowIdLocationSuffix);

            // Set the window's current location to the settings.
            ReflectionUtils.UserSettings[pWindowId + cWindowIdLocationSuffix] = pWindowLocation;
    
            // save to isolated storage.
            ReflectionUtils.UserSettings.Save();
        }

        /// <summary>
        /// Only a missing property is caught here; other failures reach the caller. After creation
        /// the setting is reloaded so a previously saved value for that name is returned.
        /// </summary>
        private static object GetWindowSettingAndCreateIfNotExist(string pWindowSettingId)
        {
            try
            {
                return ReflectionUtils.UserSettings[pWindowSettingId];
            }
            catch (SettingsPropertyNotFoundException)
            {
                ReflectionUtils.CreateAndAddSetting(pWindowSettingId, typeof(WindowLocation), ReflectionUtils.UserSettings);
                ReflectionUtils.UserSettings.Reload();

                return ReflectionUtils.UserSettings[pWindowSettingId];
            }
        }
    }
}
