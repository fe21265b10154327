/*
 * Stores .NET application settings in the SpamAssassin user_prefs text file. The file is read once
 * into memory by LoadConfig, which Initialize calls, and is edited there until SaveConfig writes
 * it back. GetPropertyValues reads each property through ReadConfig and converts the text to the
 * property's type. SetPropertyValues turns each value into text, writes it in memory through
 * WriteConfig, removes a set list of directives and then saves. Names starting with "JAM" are kept
 * as "#$ name value" comment lines, and names containing "__JAM__" split into a directive plus
 * extra words. Static caches of the whitelist files, located through the SpamD folders, are shared
 * by every instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Jam.Configuration;
using Jam.Diagnostics;
using Jam.IO;
using Jam.Utils;

namespace Jam.SpamUtils
{
    [ComVisible(true)]
    [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
    public class SpamAssassinSettingsProvider : SettingsProviderBase, IApplicationSettingsProvider
    {
        /// <summary>
        /// The marker has two roles. In a property name it separates the directive from its extra
        /// words, so "rawbody__JAM__SP2E_BodyWordWLRule" splits into "rawbody" and
        /// "SP2E_BodyWordWLRule". In a value it joins list items on one line, and ReadConfig turns
        /// it back into line breaks.
        /// </summary>
        private static readonly string[] cSplitSeparator = new[]
        {
            "__JAM__"
        };

        /// <summary>
        /// Names starting with this prefix, compared case-insensitively, are written as "#$ name
        /// value" lines, which SpamAssassin reads as comments.
        /// </summary>
        private const string cNonSAValuePrefix = "JAM";
        /// <summary>
        /// Property name handled specially by both readers and writers: its word list is stored as
        /// one regex alternation in a rawbody rule, and the same regex also goes into a Subject
        /// header rule.
        /// </summary>
        public const string cRawbody__JAM__SP2E_BodyWordWLRule = "rawbody__JAM__SP2E_BodyWordWLRule";

        /// <summary>
        /// Together with cRegexEndWord this wraps the word alternation, so a listed word matches
        /// only at the start or end of the text or next to a non-word character.
        /// </summary>
        private const string cRegexBeginWord = "(^|\\W)";

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private const string cRegexEndOfLine = "[^#\\r\\n]";

        private const string cRegexEndWord = "(\\W|$)";
        private const string cRulesDir = "rules";
        /// <summary>
        /// These static caches are shared by every provider instance. LoadConfig clears only
        /// m_UnWhiteList. m_AutoWhitelistMerged is rebuilt only by ReloadAutoWhitelistMerged.
        /// </summary>
        private static string m_AutoWLPartialFile;
        /// <summary>
        /// Loaded lazily by UnWhitelist, set back to null by LoadConfig, and written out by
        /// SaveUnWhiteList.
        /// </summary>
        private static StringCollectionEx m_UnWhiteList;
        /// <summary>
        /// Built once from three files and kept until ReloadAutoWhitelistMerged clears it.
        /// </summary>
        private static StringCollectionEx m_AutoWhitelistMerged;
        /// <summary>
        /// Whole user_prefs text. Every read and write here works on this string, and nothing
        /// reaches disk until SaveConfig.
        /// </summary>
        private string m_ConfigContent = string.Empty;
        /// <summary>
        /// Compared against the file's write time in Modified.
        /// </summary>
        private DateTime m_LastLoadDate = DateTime.Now;
        /// <summary>
        /// Stays empty until LoadConfig resolves a path, and SaveConfig does nothing while it is
        /// empty.
        /// </summary>
        private string m_UsedConfig = string.Empty;

        public static string AutoWLPartialFile
        {
            get
            {
                // If the spamd path is unknown, GetSettingsFolder throws FileNotFoundException out
                // of this getter and nothing is cached, so the next call tries again.
                if (string.IsNullOrEmpty(m_AutoWLPartialFile))
                {
                    m_AutoWLPartialFile = GetSettingsFile("JAMAutoWL.partial");
                }
                return m_AutoWLPartialFile;
            }
        }

        public static StringCollectionEx AutoWhitelist
        {
            // Each call reads the file again and returns a new, sorted collection with the
            // directive word removed. A missing file gives an empty collection rather than an
            // exception.
            get { return GetSettingsFileContent("JAMAutoWL.cf"); }
        }

        public static StringCollectionEx PartialAutoWhitelist
        {
            get { return GetSettingsFileContent("JAMAutoWL.partial"); }
        }

        public static string RulesDir
        {
            get { return cRulesDir; }
        }

        public static StringCollectionEx UnWhitelist
        {
            get
            {
                try
                {
                    // The FileNotFoundException can only come from resolving the folder, because a
                    // missing list file yields an empty collection. The null returned here is not
                    // cached, so the next call retries.
                    return m_UnWhiteList ?? (m_UnWhiteList = GetSettingsFileContent("JAMUnWhiteList.cf"));
                }
                catch (FileNotFoundException e)
                {
                    SimpleWindowsEventLog.Write(e.ToString(), EventLogEntryType.Warning);
                    return null;
                }
            }
        }

        public bool Modified
        {
            // Uses >=, so a write that lands in the same instant as the load still counts as a
            // change. With no config loaded the provider always reports itself modified.
            get { return string.IsNullOrEmpty(m_UsedConfig) || File.GetLastWriteTime(m_UsedConfig) >= m_LastLoadDate; }
        }

        public string UsedConfig
        {
            get { return m_UsedConfig; }
        }

        private static StringCollectionEx AutoWhitelistMerged
        {
            get
            {
                if (m_AutoWhitelistMerged != null)
                {
                    return m_AutoWhitelistMerged;
                }
                // AutoWhitelist returns a fresh collection, so adding to it here does not alter
                // any other caller's copy.
                m_AutoWhitelistMerged = AutoWhitelist;
                // Partial entries are appended and the result is sorted again, so entries from
                // both files end up interleaved.
                m_AutoWhitelistMerged.AddRange(PartialAutoWhitelist.ToArray());
                m_AutoWhitelistMerged.Sort();
                // StringCollection.Remove drops only the first equal entry, so an address present
                // in both the auto whitelist and the partial file remains once after being
                // unwhitelisted.
                foreach (var unWl in (StringCollection)UnWhitelist)
                {
                    ((StringCollection)m_AutoWhitelistMerged).Remove(unWl);
                }
                return m_AutoWhitelistMerged;
            }
        }

        private static string NonSAValuePrefix
        {
            get { return cNonSAValuePrefix; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        private static string[] SplitSeparator
        {
            get { return cSplitSeparator; }
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        public static void DeleteValue(string pValueName, ref string pConfigContent)
        {
            // Splits with StringSplitOptions.None so empty lines survive and the file layout is
            // kept. Both the "# name" description line and the value lines are removed, which is
            // why a later WriteConfigValue appends a fresh description.
            var content = new StringCollectionEx(pConfigContent, StringSplitOptions.None);
            content.Remove("# " + pValueName, StringCollectionExPatternType.None);
            content.Remove(pValueName, StringCollectionExPatternType.None);
            pConfigContent = content.ToString();
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        public static string GetSettingsFile(string pConfigFileName = "user_prefs")
        {
            // Throws FileNotFoundException through GetSettingsFolder when spamd's user prefs path
            // is blank. Otherwise the folder is chosen by file name.
            var folder = GetSettingsFolder(pConfigFileName);
            return string.IsNullOrEmpty(folder) ? string.Empty : Path.Combine(folder, pConfigFileName);
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        public static string GetSettingsFolder()
        {
            return GetSettingsFolder("user_prefs");
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        public static string ReadConfig(string pValueName, string pConfigContent)
        {
            // Names starting with "JAM" are read from "#$" lines, and all others are read as
            // SpamAssassin directives. Afterwards the list marker becomes a line break, so a
            // stored "a__JAM__b" comes back as "a", a line break, then "b".
            var ret = pValueName.StartsWith(cNonSAValuePrefix, StringComparison.OrdinalIgnoreCase)
                          ? ReadNonSAConfigValue(pValueName, pConfigContent)
                          : ReadSAConfigValue(pValueName, pConfigContent);

            if (!string.IsNullOrEmpty(ret))
            {
                ret = ret.Replace(cSplitSeparator[0], Environment.NewLine);
            }
            return ret;
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        public static StringCollectionEx ReloadAutoWhitelistMerged()
        {
            // Clearing the cache forces the getter to read the auto whitelist, partial and
            // unwhitelist files again.
            m_AutoWhitelistMerged = null;
            return AutoWhitelistMerged;
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "e")]
        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        public static void UpgradeSpamAssassinConfig()
        {
            var userPrefsFile = string.Empty;
            try
            {
                // When spamd's path cannot be found, the upgrade is skipped without error.
                userPrefsFile = GetSettingsFile();
            }
            catch (FileNotFoundException e)
            {
                Debug.WriteLine(e.ToString());
                return;
            }

            if (File.Exists(userPrefsFile))
            {
                var content = Files.ReadFromTxtFile(userPrefsFile);
                // A file with no version line reports -1, so unversioned files are also upgraded.
                var version = GetSAConfigVersion(content);
                if (version < 2)
                {
                    // Without this guard the Replace would also hit the "body" inside "rawbody"
                    // and produce "rawrawbody". When the file already has the rawbody rule,
                    // nothing is written, including the version line.
                    if (!content.Contains("rawbody SP2E_BodyWordWLRule"))
                    {
                        content = content.Replace("body SP2E_BodyWordWLRule", "rawbody SP2E_BodyWordWLRule");
                        // SetSAConfigVersion replaces a version line in the first place, or
                        // puts the version line above the content.
                        content = SetSAConfigVersion(content, 2);
                        Files.SaveToTxtFile(content, userPrefsFile, true, false, Encoding.Default);
                    }
                }
            }
        }

        public void DeleteValue(string pValueName)
        {
            // Edits only the in-memory content. SaveConfig must run for the change to reach disk.
            DeleteValue(pValueName, ref m_ConfigContent);
        }

        public SettingsPropertyValue GetPreviousVersion(SettingsContext pContext, SettingsProperty pProperty)
        {
            throw new NotImplementedException();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext pContext, SettingsPropertyCollection pCollection)
        {
            var ret = new SettingsPropertyValueCollection();
            // An empty property collection yields an empty result.
            if (pCollection.Count >= 1)
            {
                foreach (SettingsProperty sp in pCollection)
                {
                    var spv = new SettingsPropertyValue(sp);
                    string value = null;
                    try
                    {
                        // Read errors are swallowed. The property is still added with no value
                        // set, so SettingsPropertyValue falls back to the property's default.
                        value = ReadConfig(sp.Name, m_ConfigContent);
                    }
                    catch
                    {
                    }

                    if (!string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            if (sp.PropertyType == typeof (bool))
                            {
                                // Only the exact text "1" means true, so "true" or "yes" read as
                                // false. This pairs with SetPropertyValues writing "1" or "0".
                                spv.PropertyValue = !string.IsNullOrEmpty(value) && value == "1";
                            }
                            else if (sp.PropertyType == typeof (StringCollection))
                            {
                                spv.PropertyValue = new StringCollectionEx();
                                // ReadConfig already turned the markers into line breaks. Items are
                                // sorted after the split, so list order in the file is not preserved.
                                var arr = value.Split(new[] {Environment.NewLine}, StringSplitOptions.None);
                                Array.Sort(arr);
                                ((StringCollection)spv.PropertyValue).AddRange(arr);
                            }
                            else if (sp.PropertyType == typeof (decimal) || sp.PropertyType == typeof (double))
                            {
                                // Parses with '.' as the decimal point whatever the current
                                // culture. Because decimal.Parse accepts group separators by
                                // default, "1,000.5" reads as 1000.5 before conversion to decimal
                                // or double.
                                var nfi = new NumberFormatInfo {NumberDecimalSeparator = ".", NumberGroupSeparator = ","};
                                spv.PropertyValue = Convert.ChangeType(decimal.Parse(value, nfi), sp.PropertyType, nfi);
                            }
                            else
                            {
                                // Other types use the current culture, unlike the fixed format
                                // used for decimal and double.
                                spv.PropertyValue = Convert.ChangeType(value, sp.PropertyType, CultureInfo.CurrentCulture);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Every property is added, even when its value was missing or conversion
                    // failed.
                    ret.Add(spv);
                }
            }
            return ret;
        }

        public override void Initialize(string pName, NameValueCollection pConfig)
        {
            Debug.WriteLine("EST: SpamAssassinSettingsProvider: Initialize");
            // Passes ApplicationName rather than pName to the base class.
            base.Initialize(ApplicationName, pConfig);
            // The config must be loaded before any GetPropertyValues call. Otherwise
            // m_ConfigContent is empty and every property keeps its default.
            LoadConfig();
            Debug.WriteLine("EST: SpamAssassinSettingsProvider: Initialize: config content loaded");
        }

        public void LoadConfig()
        {
            try
            {
                // If this throws, the old m_UsedConfig and content are left untouched.
                m_UsedConfig = GetSettingsFile();
            }
            catch (FileNotFoundException e)
            {
                Debug.WriteLine(e.ToString());
                return;
            }
            // A null read is turned into an empty string so the regex-based readers and writers
            // never receive null.
            m_ConfigContent = Files.ReadFromTxtFile(m_UsedConfig) ?? string.Empty;
            // Forces UnWhitelist to read its file again on next use. SaveUnWhiteList writes only
            // while the list is loaded.
            m_UnWhiteList = null;
            m_LastLoadDate = DateTime.Now;
        }

        public void Reset(SettingsContext pContext)
        {
            LoadConfig();
        }

        public void SaveConfig()
        {
            // Nothing is saved before LoadConfig has resolved a path.
            if (string.IsNullOrWhiteSpace(m_UsedConfig))
            {
                return;
            }

            // handle dupe empty lines
            while (m_ConfigContent.Contains(Environment.NewLine + Environment.NewLine + Environment.NewLine))
            {
                // Runs of three or more line breaks shrink to two. With four breaks, the first
                // pass leaves three and the second leaves two.
                m_ConfigContent = m_ConfigContent.Replace(Environment.NewLine + Environment.NewLine + Environment.NewLine, Environment.NewLine + Environment.NewLine);
            }

            // Up to five attempts, retrying only on UnauthorizedAccessException. The fifth failure
            // is rethrown after four 50 ms waits. Any other exception leaves at once. A failure in
            // SaveUnWhiteList also retries the main file save.
            for (int i = 1; i <= 5; i++)
            {
                try
                {
                    Files.SaveToTxtFile(m_ConfigContent, m_UsedConfig, true, false, Encoding.Default);
                    SaveUnWhiteList();
                    return;
                }
                catch (UnauthorizedAccessException e)
                {
                    Debug.WriteLine("Unable to save SpamAssassin config: " + e.ToString());
                    if (i == 5)
                    {
                        throw;
                    }
                }
                // Reached only after a failed attempt, since success returns first.
                Thread.Sleep(50);
            }
        }

        public override void SetPropertyValues(SettingsContext pContext, SettingsPropertyValueCollection pCollection)
        {
            if (pCollection.Count >= 1)
            {
                foreach (SettingsPropertyValue spv in pCollection)
                {
                    string value;
                    var sp = new SettingsProperty(spv.Property);
                    if (sp.PropertyType == typeof (bool))
                    {
                        // Writes "1" or "0", the only forms GetPropertyValues reads back as a
                        // boolean.
                        value = (bool)spv.PropertyValue ? "1" : "0";
                    }
                    else if (sp.PropertyType == typeof (StringCollection))
                    {
                        var b = new StringBuilder();
                        foreach (string text in (StringCollection)spv.PropertyValue)
                        {
                            // Items are joined by the list marker with none after the last item,
                            // so the items "a" and "b" become "a__JAM__b".
                            b.Append(((StringCollection)spv.PropertyValue).IndexOf(text) == ((StringCollection)spv.PropertyValue).Count - 1 ? text : text + SplitSeparator[0]);
                        }
                        value = b.ToString();
                    }
                    else if (sp.PropertyType == typeof (decimal) || sp.PropertyType == typeof (double))
                    {
                        var nfi = new NumberFormatInfo {NumberDecimalSeparator = ".", NumberGroupSeparator = ","};
                        // Uses the same '.' decimal point that GetPropertyValues parses, so 5.5 is
                        // stored as "5.5" in every culture.
                        value = Convert.ToString(spv.PropertyValue, nfi);
                    }
                    else
                    {
                        value = spv.PropertyValue.ToString();
                    }
                    // Each value goes into m_ConfigContent in turn, and the file is written once
                    // at the end.
                    WriteConfig(sp.Name, value, ref m_ConfigContent);
                }
                // Runs after all writes, so the listed directives never persist through this
                // provider, even if a property named them.
                AddFixValues();
                SaveConfig();
            }
        }

        public void Upgrade(SettingsContext pContext, SettingsPropertyCollection pProperties)
        {
            throw new NotImplementedException();
        }

        private static void AppendConfigDescription(string pDescription, ref string pConfigContent)
        {
            // Puts a blank line and a "# description" line before the value that follows.
            // DeleteValue removes that same "# name" line.
            pConfigContent = pConfigContent + Environment.NewLine + "# " + pDescription + Environment.NewLine;
        }

        private static StringCollectionEx GetSettingsFileContent(string pListFile)
        {
            // Entries are lower-cased and empty lines dropped, so the whitelist collections
            // compare without regard to case or blank lines.
            var ret = new StringCollectionEx
            {
                ConvertToLower = true,
                TextStringSplitOptions = StringSplitOptions.RemoveEmptyEntries
            };

            var fileName = GetSettingsFile(pListFile);
            // A missing list file gives an empty collection and no exception.
            if (!File.Exists(fileName))
            {
                return ret;
            }

            var content = Files.ReadFromTxtFile(fileName);
            ret.Text = content;
            // The unwhitelist file gets its own keyword. Stripping only "whitelist_from" from
            // "unwhitelist_from" lines would leave a stray "un" on each entry.
            if (pListFile.Equals("JAMUnWhiteList.cf"))
            {
                ret.ReplaceInLines("unwhitelist_from", string.Empty, true);
            }
            else
            {
                ret.ReplaceInLines("whitelist_from", string.Empty, true);
            }

            ret.Sort();
            return ret;
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        private static int GetSAConfigVersion(string pConfigFileContent)
        {
            // the version is stored in the first line, which is the whole content when it has no
            // line break; no version line returns -1
            var lineEnd = pConfigFileContent.IndexOf(Environment.NewLine, StringComparison.Ordinal);
            var firstLine = lineEnd < 0 ? pConfigFileContent : pConfigFileContent.Substring(0, lineEnd);

            if (firstLine.Contains("JAMConfigVersion"))
            {
                // A version line as written by SetSAConfigVersion, "#$ JAMConfigVersion 2", yields
                // 2 from group 1.
                var ma = Regex.Match(firstLine, @"JAMConfigVersion\s+(\d+)");
                if (ma.Groups.Count > 2)
                {
                    return -1;
                }
                return int.Parse(ma.Groups[1].Value, CultureInfo.CurrentCulture);
            }

            return -1;
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        private static string GetSettingsFolder(string pConfigFileName)
        {
            // Every lookup first needs spamd's user prefs path. It throws when that path is blank
            // or equals the requested file name, even for files that live in another folder.
            var folder = global::SpamUtils.SpamD.UserPrefsPath;
            if (string.IsNullOrWhiteSpace(folder) || folder.Equals(pConfigFileName))
            {
                throw new FileNotFoundException("Unable to determine the path for the spamd service settings.\r\nPlease make sure spamd is installed and running!");
            }
            switch (pConfigFileName)
            {
                    // additional settings which do not belong to SpamAssassin
                    // are saved in the user_prefs file as well, prefixed with "#$ "

                    // currently used config files:
                    // user_prefs => all config settings
                    // JAMAutoWL.cf => auto whitelist, located in the site rules folder
                case "local.cf":
                // The auto whitelist sits with local.cf in the site rules folder, so the site-wide
                // configuration picks it up.
                case "JAMAutoWL.cf":
                    folder = global::SpamUtils.SpamD.SiteRulesFolder;
                    break;
                case "bayes_toks":
                    folder = global::SpamUtils.SpamD.BayesPath;
                    break;
                case "JAMUnWhiteList.cf":
                case "JAMAutoWL.partial":
                case "user_prefs":
                    folder = global::SpamUtils.SpamD.UserPrefsPath;
                    break;
                default:
                    // Unknown file names resolve to the folder of the running assembly.
                    folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    break;
            }
            return folder;
        }

        private static string ReadConfigValue(string pRegExpr, string pConfigContent)
        {
            // No content means no value, and GetPropertyValues then keeps the default.
            if (pConfigContent == null)
            {
                return null;
            }

            // Duplicates are dropped, so a directive repeated with the same value shows up once.
            var ret = new StringCollectionEx {AllowDuplicates = false, TextStringSplitOptions = StringSplitOptions.RemoveEmptyEntries};
            // Multiline makes ^ match at every line start, so each occurrence of the directive is
            // collected. IgnoreCase lets "Required_Score" match "required_score".
            var matches = Regex.Matches(pConfigContent, pRegExpr, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            foreach (Match m in matches)
            {
                // Group 1 is the text after the name up to a '#' or the line end, so a trailing
                // comment is cut off.
                ret.Add(m.Groups[1].Value.Trim());
            }

            ret.Sort();
            var retWString = ret.ToString().Trim();
            // An empty result becomes null rather than an empty string.
            return string.IsNullOrEmpty(retWString) ? null : retWString;
        }

        private static string ReadConfigValues(string pValueName, string pConfigContent)
        {
            var content = new StringCollectionEx(pConfigContent);

            // we add a space after valuename because there could be multiple values
            // with similar names like "whitelist_from bla" and "whitelist_from_rcvd" (e.g.)
            var lines = content.FindAll(pValueName + " ", StringCollectionExPatternType.None);
            // now remove value name string
            lines.ReplaceInLines(pValueName, string.Empty);

            return lines.ToString(true);
        }

        /// <summary>
        /// Example: the line "#$ JAMFoo 1" read for "JAMFoo" yields "1".
        /// </summary>
        private static string ReadNonSAConfigValue(string pValueName, string pConfigContent)
        {
            // these values are NOT loaded by spamassassin and stored in a special way

            // regex explanation:
            // ^ => begin of line
            // \s* => 0 or multiple whitespaces
            // #\$ => hash and dollar sign, marks a non spamassassin setting
            // \s => single whitespace
            // [^#\r\n]* => everything which is not a hash "#" or one of "\r\n"
            return ReadConfigValue(@"^\s*#\$\s*" + pValueName + @"\s([^#\r\n]*)", pConfigContent);
        }

        private static string ReadSAConfigValue(string pValueName, string pConfigContent)
        {
            // The first part is the directive, and each non-empty later part becomes a required
            // word. "rawbody__JAM__SP2E_BodyWordWLRule" gives the pattern
            // "^\s*rawbody\s*SP2E_BodyWordWLRule\s([^#\r\n]*)".
            var configValueName = pValueName.Split(cSplitSeparator, StringSplitOptions.None);
            var valueConditions = new StringBuilder();
            if (configValueName.Length > 1)
            {
                for (var i = 1; i < configValueName.Length; i++)
                {
                    if (string.IsNullOrEmpty(configValueName[i]))
                    {
                        continue;
                    }

                    // \s* matches optional whitespace between the name parts
                    valueConditions.Append(@"\s*" + configValueName[i]);
                }
            }

            // Compared against the full name, so only the exact names "whitelist_from" and
            // "blacklist_from" take the line-per-entry path.
            switch (pValueName)
            {
                // for these entries the value should not be sorted / splitted by space!
                case "whitelist_from":
                case "blacklist_from":
                    return ReadConfigValues(pValueName, pConfigContent);
            }

            // The parts are joined by \s*, so the words may also be run together without
            // whitespace.
            var content = ReadConfigValue(@"^\s*" + configValueName[0] + valueConditions + @"\s([^#\r\n]*)", pConfigContent);

            switch (pValueName)
            {
                case cRawbody__JAM__SP2E_BodyWordWLRule:
                {
                    if (string.IsNullOrEmpty(content))
                    {
                        break;
                    }

                    var arrWords = new StringCollectionEx();
                    // Only the first line of the value is parsed. For a rule written as
                    // "/(^|\W)(foo|bar\.)(\W|$)/i", the ")(" to ")(" match yields "foo|bar\.",
                    // which is then split on '|'.
                    var matches = Regex.Matches(content.Split('\n')[0], @"\)\((.*?)\)\(", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    foreach (Match m in matches)
                    {
                        var line = m.Groups[1].Value;
                        if (string.IsNullOrEmpty(line))
                        {
                            continue;
                        }
                        foreach (var lnWord in line.Split(new[] {'|'}))
                        {
                            // Reverses the Regex.Escape applied by WriteConfig, so "bar\." comes
                            // back as "bar.".
                            arrWords.Add(Regex.Unescape(lnWord));
                        }
                    }

                    // Words are sorted, so their order in the file is not kept on reading.
                    arrWords.Sort();
                    content = arrWords.ToString().Trim();
                }
                    break;
            }
            return content;
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        private static void SaveUnWhiteList()
        {
            // A null cache means the list was never loaded since LoadConfig, so the file on disk
            // is left as it is.
            if (m_UnWhiteList == null)
            {
                return;
            }
            var unWlCfFile = GetSettingsFile("JAMUnWhiteList.cf");
            if (string.IsNullOrEmpty(unWlCfFile))
            {
                return;
            }

            var b = new StringBuilder();
            // Each entry is written back with the "unwhitelist_from" word that
            // GetSettingsFileContent strips on reading.
            foreach (string unWl in (StringCollection)UnWhitelist)
            {
                b.AppendLine("unwhitelist_from " + unWl);
            }

            Files.SaveToTxtFile(b.ToString(), unWlCfFile, true, false, Encoding.Default);
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        private static string SetSAConfigVersion(string pConfigFileContent, int pVersion)
        {
            var builder = new StringBuilder(pConfigFileContent);
            // Removes a version line in the first place together with its line break, then puts
            // the version line in its place; any other first line stays below the new one.
            var lineEnd = pConfigFileContent.IndexOf(Environment.NewLine, StringComparison.Ordinal);
            // Example: "#$ JAMConfigVersion 1", a line break, then "body X", set to version 2,
            // gives "#$ JAMConfigVersion 2", a line break, then "body X". A first line without a
            // version stays, pushed down by one.
            if (GetSAConfigVersion(pConfigFileContent) >= 0)
                builder.Remove(0, lineEnd < 0 ? pConfigFileContent.Length : lineEnd + Environment.NewLine.Length);
            return builder.Insert(0, "#$ JAMConfigVersion " + pVersion.ToString(CultureInfo.CurrentCulture) + Environment.NewLine).ToString();
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#")]
        private static void WriteConfig(string pValueName, string pValue, ref string pConfigContent)
        {
            // A null value leaves the existing setting untouched rather than deleting it.
            if (pValue == null)
            {
                return;
            }

            if (pValueName.StartsWith(NonSAValuePrefix, StringComparison.OrdinalIgnoreCase)) // jam (non spamassassin) setting value
            {
                // store and read multipe valued settings, like localhost emailintercept_client_addresses configuration:
                // 192.168.0.1
                // ::1
                // 127.0.0.1
                pValue = StringUtils.Replace(pValue, StringUtils.InvisibleSeparatorChars, cSplitSeparator[0]);
                // The pattern covers the whole "#$ name ..." line up to a '#' or line break. For
                // example, "JAMFoo" with items a and b becomes "#$ JAMFoo a__JAM__b".
                WriteConfigValue(pValueName, pValue, @"^\s*#\$\s*" + pValueName + @"\s[^#\r\n]*", "#$ " + pValueName + " " + pValue, ref pConfigContent);
                return;
            }

            switch (pValueName)
            {
                case "whitelist_from":
                case "blacklist_from":
                {
                    // These lists are always rewritten in full, because one directive line is
                    // written per entry.
                    WriteConfigValues(pValueName, pValue, ref pConfigContent);
                    return;
                }
                case cRawbody__JAM__SP2E_BodyWordWLRule:
                {
                    // An empty word list returns early and leaves the existing rules in the file
                    // as they are.
                    if (string.IsNullOrEmpty(pValue.Trim()))
                    {
                        return;
                    }
                }
                    break;
            }

            // The name parts give both the literal words for a new line and the \s*-joined pattern
            // that finds an existing one, matching how ReadSAConfigValue searches.
            var configValueName = pValueName.Split(cSplitSeparator, StringSplitOptions.None);
            var valueConditionNames = new StringBuilder();
            var valueConditionRegexNames = new StringBuilder();
            if (configValueName.Length > 1)
            {
                for (var j = 1; j < configValueName.Length; j++)
                {
                    if (string.IsNullOrEmpty(configValueName[j]))
                    {
                        continue;
                    }
                    valueConditionNames.Append(configValueName[j] + " ");
                    valueConditionRegexNames.Append(@"\s*" + configValueName[j]);
                }
            }

            switch (pValueName)
            {
                case cRawbody__JAM__SP2E_BodyWordWLRule:
                {
                    configValueName = pValueName.Split(cSplitSeparator, StringSplitOptions.None);
                    // Words are separated by StringUtils.InvisibleSeparatorChars, and empty pieces
                    // are dropped.
                    var arrValues = pValue.Trim().Split(StringUtils.InvisibleSeparatorChars, StringSplitOptions.RemoveEmptyEntries);

                    var sbConfig = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "/{0}(", cRegexBeginWord));
                    // Regex.Escape also escapes spaces, and this Replace turns them back, so the
                    // words "foo bar" and "baz." become "/(^|\W)(foo bar|baz\.)(\W|$)/i".
                    sbConfig.Append(Regex.Escape(arrValues[0].Trim()).Replace("\\ ", " "));
                    for (var i = 1; i < arrValues.Length; i++)
                    {
                        if (string.IsNullOrEmpty(arrValues[i].Trim()))
                        {
                            continue;
                        }
                        sbConfig.Append("|" + Regex.Escape(arrValues[i].Trim()).Replace("\\ ", " "));
                    }
                    sbConfig.AppendFormat("){0}/i", cRegexEndWord);

                    // The lookup pattern has no ^ anchor, so it finds the rule anywhere on a line
                    // and replaces the rest of that line with the new regex.
                    WriteConfigValue(configValueName[0], configValueName, sbConfig.ToString(), "rawbody " + configValueName[1] + "([^#\\r\\n]*)", "rawbody " + configValueName[1] + " " + sbConfig, ref pConfigContent);
                    // The same word regex is applied to the Subject header, so a listed word
                    // matches in the body or the subject.
                    WriteConfigValue("header",
                                     new[]
                                     {
                                         "header", "SP2E_HeaderWordWLRule", "Subject", "=~"
                                     }, sbConfig.ToString(), "header SP2E_HeaderWordWLRule Subject =~([^#\\r\\n]*)", "header SP2E_HeaderWordWLRule Subject =~ " + sbConfig, ref pConfigContent);
                    return;
                }
            }

            // The general case replaces "directive words value" in place, or appends it when
            // absent.
            WriteConfigValue(configValueName[0], configValueName, pValue, @"^\s*" + configValueName[0] + valueConditionRegexNames + @"\s[^#\r\n]*", configValueName[0] + " " + valueConditionNames + pValue, ref pConfigContent);
        }

        private static void WriteConfigValue(string pValueName, string pValue, string pRegExpr, string pReplacement, ref string pConfigContent)
        {
            // Passes no extra words, so only the name and value go on an appended line.
            WriteConfigValue(pValueName, new[] {string.Empty}, pValue, pRegExpr, pReplacement, ref pConfigContent);
        }

        private static void WriteConfigValue(string pValueName, string[] pValueNameConditions, string pValue, string pRegExpr, string pReplacement, ref string pConfigContent)
        {
            // existing values are replaced in place, new values are appended at the end of the config file
            if (Regex.IsMatch(pConfigContent, pRegExpr, RegexOptions.IgnoreCase | RegexOptions.Multiline))
            {
                pConfigContent = Regex.Replace(pConfigContent, pRegExpr, pReplacement, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }
            else
            {
                var prefix = string.Empty;
                // Non-SpamAssassin names get the "#$ " prefix on an appended line, matching the
                // pattern ReadNonSAConfigValue looks for.
                if (pValueName.StartsWith(cNonSAValuePrefix, StringComparison.OrdinalIgnoreCase)) // jam (non spamassassin) setting value
                {
                    AppendConfigDescription(pValueName + " (non spamassin value)", ref pConfigContent);
                    prefix = "#$ ";
                }
                else
                {
                    AppendConfigDescription(pValueName, ref pConfigContent);
                }

                var valueConditionNames = new StringBuilder();
                // Index 0 is the directive itself and is written as pValueName, so the extra words
                // start at 1.
                for (var i = 1; i < pValueNameConditions.Length; i++)
                {
                    valueConditionNames.Append(string.IsNullOrEmpty(pValueNameConditions[i]) ? string.Empty : pValueNameConditions[i] + " ");
                }
                // Example: "rawbody" with the parts ["rawbody", "SP2E_BodyWordWLRule"] and value v
                // appends "rawbody SP2E_BodyWordWLRule v".
                pConfigContent = pConfigContent + prefix + pValueName + " " + valueConditionNames + pValue + Environment.NewLine;
            }
        }

        private static void WriteConfigValues(string pValueName, string pValues, ref string pConfigContent)
        {
            // Every existing line is removed first, so the new list replaces the old one rather
            // than adding to it.
            DeleteValue(pValueName, ref pConfigContent);

            // An empty list stops after the delete, which removes the directive from the file.
            if (string.IsNullOrEmpty(pValues.Trim()))
            {
                return;
            }

            AppendConfigDescription(pValueName, ref pConfigContent);

            var sbConfigContent = new StringBuilder(pConfigContent);
            // The split is on '\n' and on the marker that joins list items. Trim then drops the '\r'
            // left over from CRLF line breaks.
            var arrValues = pValues.Split(new[] {"\n", cSplitSeparator[0]}, StringSplitOptions.None);
            foreach (var ln in arrValues)
            {
                // Each item becomes its own line, so "a__JAM__b" for whitelist_from gives
                // "whitelist_from a" and "whitelist_from b".
                sbConfigContent.AppendLine(pValueName + " " + ln.Trim());
            }
            pConfigContent = sbConfigContent.ToString();
        }

        private void AddFixValues()
        {
            // These directives are removed from memory before every save made by
            // SetPropertyValues.
            DeleteValue("use_dcc");
            DeleteValue("use_pyzor");
            DeleteValue("use_razor");
            DeleteValue("use_razor1");
            DeleteValue("use_razor2");
            DeleteValue("use_dcc");
            DeleteValue("auto_learn_threshold_nonspam");
            DeleteValue("auto_learn_threshold_spam");
            DeleteValue("ok_languages");
            DeleteValue("bayes_path");
            DeleteValue("auto_whitelist_path");
            DeleteValue("cleaer_headers");
            DeleteValue("clear_headers");
            DeleteValue("add_header");
        }
    }
}
