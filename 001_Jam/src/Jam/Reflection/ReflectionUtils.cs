using System;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace Jam.Reflection
{
    /// <summary>
    /// Finds the application's settings and adds settings to them at run time.
    /// </summary>
    public static class ReflectionUtils
    {
        #region Fields

        private static ApplicationSettingsBase m_UserSettings;

        #endregion

        #region Properties

        /// <summary>
        /// The settings of the application: the static Default of the entry assembly's settings
        /// class (ApplicationSettingsBase), or null when it has none.
        /// </summary>
        public static ApplicationSettingsBase Settings
        {
            get
            {
                var lEntry = Assembly.GetEntryAssembly();
                if (lEntry == null)
                    return null;
                var lDefault = lEntry.GetTypes().Where(pType => typeof(ApplicationSettingsBase).IsAssignableFrom(pType))
                    .Select(pType => pType.GetProperty("Default", BindingFlags.Public | BindingFlags.Static)).FirstOrDefault(pProperty => pProperty != null);
                return lDefault == null ? null : (ApplicationSettingsBase)lDefault.GetValue(null, null);
            }
        }

        /// <summary>
        /// The user settings the product keeps its preferences in: the application's settings, or
        /// settings of the product's own when the application has none.
        /// </summary>
        public static ApplicationSettingsBase UserSettings
        {
            get { return m_UserSettings ?? (m_UserSettings = Settings ?? new JamUserSettings()); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a user-scoped setting of that name and type, stored by the settings' own provider,
        /// unless the settings already have one of that name.
        /// </summary>
        public static void CreateAndAddSetting(string pName, Type pType, ApplicationSettingsBase pSettings)
        {
            if (pSettings.Properties[pName] != null)
                return;
            var lProvider = pSettings.Providers.Cast<SettingsProvider>().FirstOrDefault();
            if (lProvider == null)
            {
                lProvider = new LocalFileSettingsProvider();
                lProvider.Initialize(typeof(LocalFileSettingsProvider).Name, null);
                pSettings.Providers.Add(lProvider);
            }
            var lProperty = new SettingsProperty(pName)
            {
                PropertyType = pType,
                Provider = lProvider,
                SerializeAs = SettingsSerializeAs.Xml
            };
            lProperty.Attributes.Add(typeof(UserScopedSettingAttribute), new UserScopedSettingAttribute());
            pSettings.Properties.Add(lProperty);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// The product's own user settings, for applications without settings.
        /// </summary>
        private sealed class JamUserSettings : ApplicationSettingsBase
        {
        }

        #endregion
    }
}
