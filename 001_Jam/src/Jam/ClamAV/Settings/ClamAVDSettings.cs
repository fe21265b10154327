using System;
using System.IO;

using Jam.ExtensionMethods;
using Jam.IO;

namespace Jam.ClamAV.Settings
{
    /// <summary>
    /// Fixed names, paths and limits shared by the protocol client and the config updaters.
    /// </summary>
    public static class ClamAVDSettings
    {
        /// <summary>
        /// The name of the ClamAV service.
        /// </summary>
        public const string cClamAVServiceName = "ClamD";

        /// <summary>
        /// The number of milliseconds the program waits for the start of the ClamAV service.
        /// </summary>
        public const int cServiceStartTimeoutMs = 30000;

        /// <summary>
        /// Name of the ClamAV directory.
        /// </summary>
        public const string cClamAVDirName = "ClamAV";

        /// <summary>
        /// The name of the CYSAREN ClamAV DLL.
        /// </summary>
        public const string cCYSARENClamAVDLLName = "CYSARENClamAVC.dll";

        /// <summary>
        /// The name of the ClamAV Config file.
        /// </summary>
        public const string cClamdConfigFileName = "clamd.conf";

        /// <summary>
        /// The name of the ClamD log file.
        /// </summary>
        public const string cClamDLogFileName = "clamd.log";

        /// <summary>
        /// Name of the attribute in the clamd config file, which contains the database directory.
        /// </summary>
        public const string cDatabaseDirectoryConfigValueName = "DatabaseDirectory";

        /// <summary>
        /// Name of the attribute in the clamd config file, which contains the log file path.
        /// </summary>
        public const string cLogFileConfigValueName = "LogFile";
        
        /// <summary>
        /// Address of the ClamAV server.
        /// </summary>
        public const string cClamAVHostAddress = "localhost";
        
        /// <summary>
        /// The port, where the ClamAV server is listening for new connections.
        /// </summary>
        public const int cClamAVHostPort = 3310;
        
        /// <summary>
        /// Default size for a chunk of data streamed to the ClamAV service
        /// </summary>
        public const int cDataStreamChunkSize = 131072;
        
        /// <summary>
        /// Maximum file size that can be send to the ClamAV service
        /// </summary>
        public const int cMaxStreamSize = 26214400;

        /// <summary>
        /// Intervall to watch the ClamAVServiceStatus in ms.
        /// </summary>
        public const int cServiceStatusWatcherIntervallInMs = 5000;

        /// <summary>
        /// The folder of the ClamAV bin directory.
        /// </summary>
        public static string ClamAVBinFolder
        {
            // The binary folder sits under Program Files; the config files, the log file and the
            // DLL are all resolved from it.
            get { return Path.Combine(Paths.GetFolderPath(Paths.SpecialFolder.ProgramFiles), "CYSAREN Software", cClamAVDirName); }
        }

        /// <summary>
        /// The path to the CYSAREN ClamAV DLL, which is responsible of handling scan- and update-requests.
        /// </summary>
        public static string ClamAVFilePath
        {
            get { return Path.Combine(ClamAVBinFolder, cCYSARENClamAVDLLName); }
        }

        /// <summary>
        /// The path to the logfile, that logs the actions of the ClamAV service.
        /// </summary>
        public static string ClamAVLogFilePath
        {
            get { return Path.Combine(ClamAVBinFolder, cClamDLogFileName); }
        }

        /// <summary>
        /// Folder of the ClamAV database
        /// </summary>
        public static string ClamAVDBFolder
        {
            get
            {
                // The database lives in the machine-wide application data folder, so both the
                // daemon and the updater configs can point to one location.
                return Paths.GetProductPath(Environment.SpecialFolder.CommonApplicationData, 
                    cClamAVDirName);
            }
        }

        /// <summary>
        /// Checks the clamd.config file for the database and log file paths and sets them to the path of the ClamAV application data folder,
        /// if the settings are set to different folders
        /// </summary>
        public static void UpdateDbAndLogDirInConfigFile()
        {            
            //create the path to the config file
            var I_CfgFilePath = Path.Combine(ClamAVBinFolder, cClamdConfigFileName);
            
            //check if the file exists
            if (!File.Exists(I_CfgFilePath))
                return;            

            //load the content of the config
            var I_CfgContent = Files.ReadFromTxtFile(I_CfgFilePath);
            // Strings are immutable, so this keeps the text as read; the later Equals compares the
            // rewritten content against it to skip writing an unchanged file.
            var I_CfgContentOld = I_CfgContent;
            if (I_CfgContent == null)
                return;

            //set the new database path in the content
            I_CfgContent = UpdateConfigValueInConfigContent(cDatabaseDirectoryConfigValueName, ClamAVDBFolder, I_CfgContent);
            
            //set the new log file path in the content
            I_CfgContent = UpdateConfigValueInConfigContent(cLogFileConfigValueName, ClamAVLogFilePath, I_CfgContent);

            //check if there was a change in the config
            if (I_CfgContent.Equals(I_CfgContentOld))
                return;

            //save the new config to the clamd.conf
            Files.SaveToTxtFile(I_CfgContent, I_CfgFilePath, true, false, System.Text.Encoding.ASCII);            
        }

        /// <summary>
        /// Updates the configValue represented by the Name pValueName with the pNewValue
        /// </summary>
        /// <param name="pValueName">Name of the configValue</param>
        /// <param name="pNewValue">The new Value</param>
        /// <param name="pConfigContent">content of the configfile, where the value should be updateds</param>
        public static string UpdateConfigValueInConfigContent(string pValueName, string pNewValue, string pConfigContent)
        {
            //check if the value already exists in the config
            if (!System.Text.RegularExpressions.Regex.IsMatch(pConfigContent, pValueName + "\\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // When the key is absent it is appended on a new line after the existing content.
                // The presence check is a case-insensitive test for the whole key, so any
                // occurrence of it, even inside a comment, sends the method to the replace branch
                // instead; a longer key that starts with it does not.
                pConfigContent = (pConfigContent + Environment.NewLine + pValueName + " " + pNewValue);
            }
            else //update the existing value
            {                
                // Matches an optional leading '#' plus the whole key (not a longer key that
                // starts with it) up to the line end or the end of the content, so a
                // commented-out default is re-enabled with the new value. The captured line end
                // is written back, which keeps CRLF or LF endings as they were. Every matching
                // line is replaced.
                // The key and the value are inserted unescaped, so regex metacharacters or a '$'
                // in either change the pattern or the replacement.
                pConfigContent = System.Text.RegularExpressions.Regex.Replace(pConfigContent,
                                 "#?{0}\\b.*?(\r?\n|$)".FormatString(pValueName),
                                 "{0} {1}$1".FormatString(pValueName, pNewValue),
                                 System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            return pConfigContent;
        }
    }
}
