using System;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.Xml.Serialization;
using Jam.Utils;
using Jam.IO;
using Jam.Diagnostics;
using Jam.ServiceProcess;
using Jam.Net;
using Jam.Configuration;

namespace SpamUtils
{
    /// <summary>
    /// this contains all the structures that SpamD works with
    /// </summary>
    /// <remarks>Documented by Dev02, 2008-01-29</remarks>
    public class SpamdOptions
    {
        /// <summary>
        /// Key looked up in local.cf; its value is a file path whose folder becomes BayesPath.
        /// </summary>
        private const string cBayesPathConfigName = "bayes_path";
        private const string cSpamDConfigFileName = "SpamD.config";
        private const string cSpamDServiceDirName = "SpamdService";
        private const string cSpamdPathConfigFileName = "Path.config";

        /// <summary>
        /// Fixed per machine under the common application data folder; not affected by Reset.
        /// </summary>
        private static readonly string m_SpamdConfigFile =
            Path.Combine(Jam.IO.Paths.GetFolderPath(Paths.SpecialFolder.CommonApplicationData),
                         @"Contoso\" + cSpamDServiceDirName + @"\" + cSpamDConfigFileName);
        private static SpamdOptions m_Instance;
        private static string m_PathConfigFilePath;
        private string m_BayesPath;
        private string m_SiteConfigPath;

        #region static methods and properties

        /// <summary>
        /// get the config file where the settings are stored
        /// </summary>
        /// <value>The config file path.</value>
        /// <remarks>Documented by Dev02, 2008-01-29</remarks>
        public static string ConfigFilePath
        {
            get { return m_SpamdConfigFile; }
        }

        /// <summary>
        /// gets a SpamD options instance from the config files
        /// </summary>
        /// <remarks>Documented by Dev02, 2008-01-29</remarks>
        public static SpamdOptions Instance
        {
            get
            {
                // Created on first access and cached until Reset; access from several threads is
                // not synchronised.
                if (m_Instance == null)
                {
                    // When the config file is missing, the service is started before reading. Only
                    // an ArgumentException from the start is logged; any other exception
                    // propagates to the caller.
                    if (!File.Exists(m_SpamdConfigFile))
                    {
                        try
                        {
                            SpamD.StartService();
                        }
                        catch (ArgumentException ex)
                        {
                            SimpleWindowsEventLog.Write(ex.ToString(), EventLogEntryType.Error);
                        }
                    }
                    // Runs even if the file is still missing, so the reader decides what a missing
                    // file yields.
                    m_Instance = DelphiGlobalOptionsSettingsReader.ReadGlobalOptions<SpamdOptions>(m_SpamdConfigFile);
                }
                return m_Instance;
            }
        }

        public static string PathConfigFilePath
        {
            // Computed once per process from SpamAssassinPath and never cleared, not even by
            // either Reset.
            get { return m_PathConfigFilePath ?? (m_PathConfigFilePath = Path.Combine(SpamdServiceOptions.Instance.SpamAssassinPath, cSpamdPathConfigFileName)); }
        }

        #endregion

        public bool AllowTell { get; set; }

        public string AllowedIPs { get; set; }

        /// <summary>
        /// Reads the folder of the SpamAssassin bayes database (bayes_path) from the local.cf file
        /// in the site config folder.
        /// </summary>
        /// <remarks>Documented by Dev02, 2008-08-27</remarks>
        [XmlIgnore]
        public string BayesPath
        {
            get
            {
                // Only a non-empty result is cached, so an empty or missing bayes_path makes every
                // access read local.cf again.
                if (string.IsNullOrEmpty(m_BayesPath))
                {
                    string localCF = Files.ReadFromTxtFile(Path.Combine(SiteConfigPath, SpamAssassinConstants.LocalCFFilename));
                    // GetDirectoryName drops the last path segment, so a value like "C:\sa\bayes"
                    // yields "C:\sa".
                    m_BayesPath = Path.GetDirectoryName(Jam.SpamUtils.SpamAssassinSettingsProvider.ReadConfig(cBayesPathConfigName, localCF));
                }
                return m_BayesPath;
            }
        }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public bool Debug { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public string ListenIP { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public int ListenPort { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public bool Local { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public int MaxChildren { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public int MaxConnPerChild { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public int MaxSpare { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public int MinChildren { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public int MinSpare { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        [XmlIgnore]
        public string SiteConfigPath
        {
            get
            {
                // Same caching rule as BayesPath: an empty result is looked up again on the next
                // access.
                if (string.IsNullOrEmpty(m_SiteConfigPath))
                {
                    m_SiteConfigPath = GetPathsFileValue(PathsValue.LOCAL_RULES_DIR);
                }
                return m_SiteConfigPath;
            }
        }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public string SysLog { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public int TimeoutChild { get; set; }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public int TimeoutTcp { get; set; }

        /// <summary>
        /// Discards the cached instance so that it is read again from the config file
        /// </summary>
        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        public static void Reset()
        {
            // Clears only the cached options; BayesPath and SiteConfigPath belong to the dropped
            // instance and are read again by the next one.
            m_Instance = null;
        }

        /// <remarks>Documented by Dev03, 2008-01-23</remarks>
        private static string GetPathsFileValue( PathsValue pValueName )
        {
            // Path.config is expected to hold NAME=value lines; lines without '=' are skipped.
            StringCollectionEx lines = new StringCollectionEx( Files.ReadFromTxtFile( PathConfigFilePath ) );
            foreach ( string line in lines )
            {
                string[] pair = line.Split( '=' );
                if ( pair.Length >= 2 )
                {
                    // Case-sensitive match against the enum member name, so the names in
                    // PathsValue must match the file's keys exactly.
                    if ( pair[ 0 ].Equals( pValueName.ToString() ) )
                    {
                        // Returns only the text between the first and second '='; the first
                        // matching line wins.
                        return pair[ 1 ];
                    }
                }
            }
            // A missing key yields an empty string, not null.
            return string.Empty;
        }

        private enum PathsValue
        {
            DEF_RULES_DIR,
            LOCAL_RULES_DIR,
            LOCAL_STATE_DIR
        }
    }
}
