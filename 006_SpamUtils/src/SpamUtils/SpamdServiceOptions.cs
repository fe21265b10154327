using System;
using System.IO;
using System.Diagnostics;
using System.ServiceProcess;
using Jam.IO;
using Jam.Diagnostics;
using Jam.ServiceProcess;
using Jam.Utils;
using SpamUtils.Properties;

namespace SpamUtils
{
    /// <summary>
    /// This class is used to obtain the desired options for SpamD.
    /// </summary>
    /// <remarks>Documented by Dev05, 2008-12-30</remarks>
    public class SpamdServiceOptions
    {
        private const string cSpamDConfigFileName = "Service.config";
        private const string cSpamDServiceDirName = "SpamdService";

        /// <summary>
        /// Service.config sits in the same folder as SpamD.config.
        /// </summary>
        private static readonly string m_SpamdServiceConfigFile =
            Path.Combine( Jam.IO.Paths.GetFolderPath( Paths.SpecialFolder.CommonApplicationData ),
                          @"Contoso\" + cSpamDServiceDirName + @"\" + cSpamDConfigFileName );
        private static SpamdServiceOptions m_Instance;

        /// <summary>
        /// get the config file where the settings are stored
        /// </summary>
        /// <value>The config file path.</value>
        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public static string ConfigFilePath
        {
            get { return m_SpamdServiceConfigFile; }
        }

        /// <summary>
        /// gets a SpamD instance from the config files
        /// </summary>
        /// <remarks>Documented by Dev02, 2008-01-29</remarks>
        public static SpamdServiceOptions Instance
        {
            get
            {
                // Same lazy-loading rule as SpamdOptions.Instance: created on first access and
                // cached until Reset.
                if ( m_Instance == null )
                {
                    // A missing file triggers a service start; only an ArgumentException is
                    // logged, and the read below still runs.
                    if ( !File.Exists( m_SpamdServiceConfigFile ) )
                    {
                        try
                        {
                            SpamD.StartService();
                        }
                        catch ( ArgumentException ex )
                        {
                            SimpleWindowsEventLog.Write( ex.ToString(), EventLogEntryType.Error );
                        }
                    }
                    m_Instance =
                        Jam.Configuration.DelphiGlobalOptionsSettingsReader.ReadGlobalOptions<SpamdServiceOptions>(
                            m_SpamdServiceConfigFile );
                }
                return m_Instance;
            }
        }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public bool AutoUpdateRules { get; set; }

        /// <remarks>Documented 2008-12-30</remarks>
        public int AvoidRestartOnAllOverCPUUsage { get; set; }

        /// <remarks>Documented 2008-12-30</remarks>
        public int AvoidRestartOnSpamDCPUUsage { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public string CustomCmdLine { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public bool DebugMode { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public int NumberOfLogsKept { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string ProxyURL { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public int SaUpdateIntervalInDays { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public string SaUpdateParameters { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public string SpamAssassinPath { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public int SpamdRestartIntervalInMinutes { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public bool UseCustomCmdLine { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public bool UseSeparateLogFiles { get; set; }

        /// <remarks>Documented by Dev05, 2008-12-30</remarks>
        public string UserProfilePath { get; set; }

        #region static methods

        /// <summary>
        /// The next Instance access reads Service.config again. Paths already cached from
        /// SpamAssassinPath, such as SpamdOptions.PathConfigFilePath, are not refreshed.
        /// </summary>
        public static void Reset()
        {
            m_Instance = null;
        }

        #endregion
    }
}
