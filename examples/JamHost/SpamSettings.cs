using System.Collections.Specialized;
using System.Configuration;
using Jam.SpamUtils;

namespace Jam.Examples
{
    /// <summary>
    /// A few of SpamAssassin's user_prefs values, one of each kind, as the host's settings class
    /// declares them: read and written by SpamAssassinSettingsProvider in SpamD.UserPrefsPath.
    /// </summary>
    [SettingsProvider(typeof(SpamAssassinSettingsProvider))]
    public sealed class SpamSettings : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool use_bayes
        {
            get { return (bool)this["use_bayes"]; }
            set { this["use_bayes"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("5")]
        public double required_score
        {
            get { return (double)this["required_score"]; }
            set { this["required_score"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("<ArrayOfString />")]
        public StringCollection whitelist_from
        {
            get { return (StringCollection)this["whitelist_from"]; }
            set { this["whitelist_from"] = value; }
        }

        /// <summary>Not a SpamAssassin value: kept as a "#$" line.</summary>
        [UserScopedSetting, DefaultSettingValue("<ArrayOfString />")]
        public StringCollection JAMInterceptAddresses
        {
            get { return (StringCollection)this["JAMInterceptAddresses"]; }
            set { this["JAMInterceptAddresses"] = value; }
        }

        /// <summary>The word list: one word or phrase a line.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string rawbody__JAM__SP2E_BodyWordWLRule
        {
            get { return (string)this[SpamAssassinSettingsProvider.cRawbody__JAM__SP2E_BodyWordWLRule]; }
            set { this[SpamAssassinSettingsProvider.cRawbody__JAM__SP2E_BodyWordWLRule] = value; }
        }
    }
}
