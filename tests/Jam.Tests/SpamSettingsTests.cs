/*
 * Tests the spamd option files, the user_prefs settings provider, the config upgrade, the
 * whitelist merge, the locale list and the decoding of scan results. They work directly on the
 * folders that SpamD reports. Each test writes the files it needs before it calls the code under
 * test, so a file left by an earlier test cannot change the outcome. The assembly attribute in
 * TestData runs all tests one at a time, which keeps these shared files from being written by two
 * tests at once.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Jam.Examples;
using Jam.SpamUtils;
using SpamUtils;
using Xunit;

namespace Jam.Tests
{
    /// <summary>
    /// spamd's option files (prepared by servers.sh from SpamdService) and the settings
    /// provider over user_prefs in SpamD.UserPrefsPath.
    /// </summary>
    public class SpamSettingsTests
    {
        /// <summary>
        /// This is the file that SpamSettings saves to and reads from. Tests overwrite it first so
        /// that an earlier save cannot leak into their assertions.
        /// </summary>
        private static string UserPrefs
        {
            get { return Path.Combine(SpamD.UserPrefsPath, "user_prefs"); }
        }

        [Fact]
        public void Options_AreReadFromTheServiceFiles()
        {
            // The custom .cf file is written before CustomSettingsFiles is read, and the test
            // expects it as the only file name listed.
            File.WriteAllText(Path.Combine(SpamD.SiteRulesFolder, "X_custom.cf"), "score FOO 1\n");
            // The config file holds "ListenPort=783", and SpamdClientTests rewrites that same text
            // when it needs a wrong port.
            Assert.Equal(783, SpamD.ListeningPort);
            Assert.True(SpamdOptions.Instance.AllowTell);
            Assert.EndsWith("/spamd/prefs", SpamD.UserPrefsPath);
            Assert.EndsWith("/spamd/rules", SpamD.SiteRulesFolder);
            Assert.EndsWith("/spamd/bayes", SpamD.BayesPath);
            Assert.EndsWith("/spamd/SpamAssassin/spamd.exe", SpamD.EXEFileLocation);
            Assert.Equal(new[] { "X_custom.cf" }, SpamD.CustomSettingsFiles.Cast<string>().Select(Path.GetFileName));
        }

        [Fact]
        public void Provider_WritesAndReadsBackEachKindOfValue()
        {
            // The seed holds a "# use_dcc" description line and two fixed values, use_dcc and
            // ok_languages, and the save must remove all three.
            File.WriteAllText(UserPrefs, "# user prefs\n# use_dcc\nuse_dcc 1\nok_languages all\n");
            var lSettings = new SpamSettings();
            lSettings.use_bayes = true;
            lSettings.required_score = 6.5;
            // A list value is written as one "whitelist_from" line per entry.
            lSettings.whitelist_from = List("a@x.com", "b@y.com");
            // This list is stored on a single "#$ " comment line, with its entries joined by
            // "__JAM__".
            lSettings.JAMInterceptAddresses = List("10.0.0.1", "::1");
            // The two words become one alternation, (cash|free offer), inside a word-boundary
            // regex. It is written both as a rawbody rule and as a Subject header rule.
            lSettings.rawbody__JAM__SP2E_BodyWordWLRule = "cash\nfree offer";
            lSettings.Save();

            var lLines = File.ReadAllLines(UserPrefs);
            Assert.Contains("use_bayes 1", lLines);
            Assert.Contains("required_score 6.5", lLines);
            Assert.Contains("whitelist_from a@x.com", lLines);
            Assert.Contains("whitelist_from b@y.com", lLines);
            Assert.Contains("#$ JAMInterceptAddresses 10.0.0.1__JAM__::1", lLines);
            Assert.Contains(@"rawbody SP2E_BodyWordWLRule /(^|\W)(cash|free offer)(\W|$)/i", lLines);
            Assert.Contains(@"header SP2E_HeaderWordWLRule Subject =~ /(^|\W)(cash|free offer)(\W|$)/i", lLines);
            // The fixed values are removed on every save, with their "# name" description line.
            Assert.DoesNotContain(lLines, pLine => pLine.StartsWith("use_dcc") || pLine.StartsWith("ok_languages") || pLine == "# use_dcc");

            // A new instance reads the file again, so these checks prove the values went through
            // the disk.
            var lRead = new SpamSettings();
            Assert.True(lRead.use_bayes);
            Assert.Equal(6.5, lRead.required_score);
            Assert.Equal(new[] { "a@x.com", "b@y.com" }, lRead.whitelist_from.Cast<string>());
            // List values come back sorted.
            Assert.Equal(new[] { "::1", "10.0.0.1" }, lRead.JAMInterceptAddresses.Cast<string>());
            // The words come back joined with Environment.NewLine, not with the "\n" they were set
            // with.
            Assert.Equal("cash" + Environment.NewLine + "free offer", lRead.rawbody__JAM__SP2E_BodyWordWLRule);

            // A shorter list replaces every line of the longer one.
            lRead.whitelist_from = List("c@z.com");
            // Saving a list of one entry must remove both old whitelist_from lines, not just
            // overwrite the first.
            lRead.Save();
            // A third instance reads the saved file.
            Assert.Equal(new[] { "c@z.com" }, new SpamSettings().whitelist_from.Cast<string>());
        }

        [Fact]
        public void Upgrade_TurnsAVersion1BodyRuleIntoARawbodyRule()
        {
            // In a version 1 file, the "body" rule is rewritten as "rawbody", the version line
            // becomes 2 and the other lines stay in order.
            File.WriteAllText(UserPrefs, "#$ JAMConfigVersion 1\nbody SP2E_BodyWordWLRule /(^|\\W)(cash)(\\W|$)/i\nuse_bayes 1\n");
            SpamAssassinSettingsProvider.UpgradeSpamAssassinConfig();
            var lLines = File.ReadAllLines(UserPrefs);
            // The comparison strips a leading byte order mark that the upgrade may write at the
            // start of the file.
            Assert.Equal("#$ JAMConfigVersion 2", lLines[0].Trim('\uFEFF'));
            Assert.Equal("rawbody SP2E_BodyWordWLRule /(^|\\W)(cash)(\\W|$)/i", lLines[1]);
            Assert.Equal("use_bayes 1", lLines[2]);

            // Without a version line the first line stays; an empty file gets the version line.
            File.WriteAllText(UserPrefs, "use_bayes 1\nbody SP2E_BodyWordWLRule /(cash)/i\n");
            // Traced: the version line is put in front of "use_bayes 1", and the body rule on the
            // second line becomes rawbody.
            SpamAssassinSettingsProvider.UpgradeSpamAssassinConfig();
            Assert.Equal(new[] { "#$ JAMConfigVersion 2", "use_bayes 1", "rawbody SP2E_BodyWordWLRule /(cash)/i" }, File.ReadAllLines(UserPrefs).Select(pLine => pLine.Trim('\uFEFF')));
            // An empty file becomes just the version line.
            File.WriteAllText(UserPrefs, "");
            SpamAssassinSettingsProvider.UpgradeSpamAssassinConfig();
            Assert.Equal(new[] { "#$ JAMConfigVersion 2" }, File.ReadAllLines(UserPrefs).Select(pLine => pLine.Trim('\uFEFF')));
        }

        [Fact]
        public void Whitelists_MergeTheAutoWhitelistsLessTheUnwhitelisted()
        {
            File.WriteAllText(Path.Combine(SpamD.SiteRulesFolder, "JAMAutoWL.cf"), "whitelist_from C@z.com\nwhitelist_from a@x.com\n");
            File.WriteAllText(Path.Combine(SpamD.UserPrefsPath, "JAMAutoWL.partial"), "whitelist_from b@y.com\n");
            File.WriteAllText(Path.Combine(SpamD.UserPrefsPath, "JAMUnWhiteList.cf"), "unwhitelist_from c@z.com\n");
            // LoadConfig fills the static AutoWhitelist and UnWhitelist collections that the
            // assertions read.
            new SpamAssassinSettingsProvider().LoadConfig();
            Assert.Equal(new[] { "a@x.com", "c@z.com" }, SpamAssassinSettingsProvider.AutoWhitelist.Cast<string>());
            Assert.Equal(new[] { "c@z.com" }, SpamAssassinSettingsProvider.UnWhitelist.Cast<string>());
            Assert.Equal(new[] { "a@x.com", "b@y.com" }, SpamAssassinSettingsProvider.ReloadAutoWhitelistMerged().Cast<string>());
        }

        [Fact]
        public void Locales_ParseResetAndTheLastSelection()
        {
            // After Reset the value is "en " with a trailing space, and its first entry cannot be
            // enabled.
            SaOkLocalesList.Reset();
            Assert.Equal("en ", SaOkLocalesList.Instance.BuildConfigValue());
            Assert.False(SaOkLocalesList.Instance.First().CanBeEnabled);

            SaOkLocalesList.Reset();
            // The unknown "xx" is dropped; each kept code is followed by a space.
            SaOkLocalesList.Parse("ja ru xx ");
            Assert.Equal("ja ru ", SaOkLocalesList.Instance.BuildConfigValue());
            Assert.True(SaOkLocalesList.Instance.All(pItem => pItem.CanBeEnabled));
            SaOkLocalesList.Reset();
            // ToString gives the same text as BuildConfigValue.
            Assert.Equal("en ", SaOkLocalesList.Instance.ToString());
        }

        [Fact]
        public void Results_DecodeTheHeaderAndPutOneTestHitALine()
        {
            var lResults = new SpamTestResults
            {
                ScannedHeader = "Subject: =?ISO-8859-1?Q?Gr=FC=DFe?= =?UTF-8?B?YXVz?= Bonn\r\nX-Spam-Flag: YES",
                TestHits = "\r\n\t*  1.0 FOO =?UTF-8?Q?f=C3=BC?=\r\n\t*  2.0 BAR bar"
            };
            // The two adjacent encoded words join with no space between them, while the plain "
            // Bonn" keeps its space.
            Assert.Equal("Subject: Grüßeaus Bonn\r\nX-Spam-Flag: YES", lResults.ScannedHeader);
            // The leading line break and the "\t*" markers are removed, and each hit ends up on
            // its own line, joined by Environment.NewLine.
            Assert.Equal("1.0 FOO fü " + Environment.NewLine + " 2.0 BAR bar", lResults.TestHits);
        }

        /// <summary>
        /// Builds the StringCollection type that the settings list properties take.
        /// </summary>
        private static StringCollection List(params string[] pItems)
        {
            var lList = new StringCollection();
            lList.AddRange(pItems);
            return lList;
        }
    }
}
