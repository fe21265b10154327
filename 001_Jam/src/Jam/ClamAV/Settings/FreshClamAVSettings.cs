using System.IO;

using Jam.IO;

namespace Jam.ClamAV.Settings
{
    public static class FreshClamAVSettings
    {
        /// <summary>
        /// The name of the FreshCLAM executable
        /// </summary>
        public const string cCYSARENClamAVFreshClamEXE = "freshclam.exe";

        /// <summary>
        /// The name of the FreshCLAM Config file.
        /// </summary>
        public const string cCYSARENClamAVFreshClamConf = "freshclam.conf";

        /// <summary>
        /// The name of the Update Logfile.
        /// </summary>
        public const string cCYSARENClamAVLogFile = "Update.log";
        
        /// <summary>
        /// Name of the attribute in the freshclam config file, which contains the HTTPProxyServer
        /// </summary>
        public const string cCYSARENClamAVFreshClamConfHTTPProxyServer = "HTTPProxyServer";

        /// <summary>
        /// Name of the attribute in the freshclam config file, which contains the HTTPProxyPort
        /// </summary>
        public const string cCYSARENClamAVFreshClamConfHTTPProxyPort = "HTTPProxyPort";

        /// <summary>
        /// Name of the attribute in the freshclam config file, which contains the HTTPProxyUsername
        /// </summary>
        public const string cCYSARENClamAVFreshClamConfHTTPProxyUsername = "HTTPProxyUsername";

        /// <summary>
        /// Name of the attribute in the freshclam config file, which contains the HTTPProxyPassword
        /// </summary>
        public const string cCYSARENClamAVFreshClamConfHTTPProxyPassword = "HTTPProxyPassword";

        /// <summary>
        /// format to match a config line in the freshclam.conf
        /// </summary>
        public const string cCYSARENClamAVFreshClamConfRegexMatchConfigSetting = "#?{0}.*?(\r?)\n";

        /// <summary>
        /// format to change a config line from the freshclam.conf
        /// </summary>
        public const string cCYSARENClamAVFreshClamConfRegexReplaceConfigSetting = "{0} {1}$1\n";

        /// <summary>
        /// Name of the attribute in the freshclam config file, which contains the updatelogfile
        /// </summary>
        public const string cUpdateLogFileConfigValueName = "UpdateLogFile";

        /// <summary>
        /// The path to the logfile, that logs the updates of the ClamAV database.
        /// </summary>
        public static string ClamAVUpdateLogFilePath
        {
            get
            {
                // The update log file sits in the database folder under common application data.
                return Path.Combine(ClamAVDSettings.ClamAVDBFolder, cCYSARENClamAVLogFile);
            }
        }

        /// <summary>
        /// Checks the freshclam.config file for the database and update log file paths and sets them to the path of the ClamAV application data folder,
        /// if the settings are set to different folders
        /// </summary>
        public static void UpdateDbAndLogDirInConfigFile()
        {
            //create the path to the config file
            var I_CfgFilePath = Path.Combine(ClamAVDSettings.ClamAVBinFolder, cCYSARENClamAVFreshClamConf);

            //check if the file exists
            if (!File.Exists(I_CfgFilePath))
                return;

            //load the content of the config
            var I_CfgContent = Files.ReadFromTxtFile(I_CfgFilePath);
            // Kept so that the write is skipped when neither key changed.
            var I_CfgContentOld = I_CfgContent;
            if (I_CfgContent == null)
                return;

            //set the new database path in the content
            I_CfgContent = ClamAVDSettings.UpdateConfigValueInConfigContent(ClamAVDSettings.cDatabaseDirectoryConfigValueName,
                                                                            ClamAVDSettings.ClamAVDBFolder, 
                                                                            I_CfgContent);

            //set the new log file path in the content
            I_CfgContent = ClamAVDSettings.UpdateConfigValueInConfigContent(cUpdateLogFileConfigValueName, 
                                                                            ClamAVUpdateLogFilePath,
                                                                            I_CfgContent);

            //check if there was a change in the config
            if (I_CfgContent.Equals(I_CfgContentOld))
                return;

            //save the new config to the freshclam.conf
            Files.SaveToTxtFile(I_CfgContent, I_CfgFilePath, true, false, System.Text.Encoding.ASCII);
        }
    }
}
