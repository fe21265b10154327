/*
 * Compile-time string constants for file names, name prefixes, a file search pattern and setting
 * keys used when reading the scanner's settings and rule folders. Because they are const, callers
 * get the values copied in when they are compiled, so a changed value reaches another assembly
 * only after it is rebuilt.
 */
namespace SpamUtils {
    /// <summary>
    /// Constants used mainly for SpamAssassin settings parsing
    /// </summary>
    /// <remarks>Documented by Dev03, 2008-01-22</remarks>
    public static class SpamAssassinConstants {
        public const string AutoWhitelistFileName = "auto-whitelist";
        public const string BayesPrefix = "bayes"; // lower case; do not change
        public const string BayesToksFileName = "bayes_toks";
        public const string BayesRuleReportPrefix = "BAYES_";
        public const string Blacklist_FromValueName = "blacklist_from";
        /// <summary>
        /// SpamD.CustomSettingsFiles passes this wildcard to Directory.GetFiles in the site rules
        /// folder, top level only.
        /// </summary>
        public const string CustomRulesFilePattern = "X*.cf";
        public const string JAMAutoWLFile = "ContosoAutoWL.cf";
        public const string JAMAutoWLPartialFile = "ContosoAutoWL.partial";
        public const string JAMUnWhiteList = "ContosoUnWhiteList.cf";
        /// <summary>
        /// SpamdOptions.BayesPath reads this file from the site config folder to find the
        /// bayes_path setting.
        /// </summary>
        public const string LocalCFFilename = "local.cf";
        public const string RulesDirName = "rules";
        public const string UnWhitelist_FromValueName = "unwhitelist_from";
        public const string UserPrefsName = "user_prefs";
        public const string Whitelist_FromValueName = "whitelist_from";
        public const string WhitelistRuleReport = "USER_IN_WHITELIST";
    }
}
