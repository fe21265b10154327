#region

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Jam.ClamAV.Properties;
using Jam.ClamAV.Results;
using Jam.ClamAV.Settings;
using Jam.ExtensionMethods;

#endregion

namespace Jam.ClamAV
{
    /// <summary>
    /// The antivirus helper that COM callers create: scans through the ClamD service, controls it,
    /// and updates its signature database with freshclam.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IJAMClamAVHelper))]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6A0E8A4C-3F0B-4C55-9C1D-2B7E5D1F4A21")]
    public class JAMClamAVHelper : IJAMClamAVHelper
    {
        #region Fields

        /// <summary>
        /// The first line of each session that freshclam writes into its update log.
        /// </summary>
        private const string cUpdateStartedLine = "ClamAV update process started at ";
        private static JAMClamAVHelper m_Instance;

        #endregion

        #region Properties

        /// <summary>
        /// The helper of this process.
        /// </summary>
        public static JAMClamAVHelper Instance
        {
            get { return m_Instance ?? (m_Instance = new JAMClamAVHelper()); }
        }

        /// <summary>
        /// Set while UpdateClamAVDatabase runs.
        /// </summary>
        public bool IsUpdatingDb { get; set; }

        private static ClamAVClient Client
        {
            get { return new ClamAVClient(ClamAVDSettings.cClamAVHostAddress, ClamAVDSettings.cClamAVHostPort); }
        }

        #endregion

        #region Methods

        public string GetClamAVVersion()
        {
            var lResult = Client.Version();
            return lResult.IsInvalid ? Resources.JAMClamAVHelper_GetClamAVVersion_Unknown__Could_not_connect_to_clamd_service : lResult.RawCommandResponse;
        }

        public string GetJAMClamAVFilePath()
        {
            return ClamAVDSettings.ClamAVFilePath;
        }

        /// <summary>
        /// The start time of the last update that freshclam logged, or DateTime.MinValue.
        /// </summary>
        public DateTime GetLastDailyUpdate()
        {
            var lSession = LastUpdateSession();
            DateTime lTime;
            if (lSession == null || !DateTime.TryParseExact(Regex.Replace(lSession[0].Substring(cUpdateStartedLine.Length).Trim(), @"\s+", " "),
                "ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out lTime))
                return DateTime.MinValue;
            return lTime;
        }

        /// <summary>
        /// The number of signatures of the databases that the last update logged ("sigs: N").
        /// </summary>
        public int GetSignatureCount()
        {
            var lSession = LastUpdateSession();
            var lCount = 0;
            if (lSession == null)
                return lCount;
            foreach (var lLine in lSession)
            {
                var lSigs = Regex.Match(lLine, @"\bsigs: (\d+)");
                if (lSigs.Success)
                    lCount += int.Parse(lSigs.Groups[1].Value, CultureInfo.InvariantCulture);
            }
            return lCount;
        }

        public bool IsServiceRunning()
        {
            return ClamAVClient.IsServiceRunning();
        }

        public IAntiVirusScanResult ScanFile(string pFilename)
        {
            return ToScanResult(Client.Scan(pFilename));
        }

        public AntiVirusScanResult ScanFileStream(Stream pStream)
        {
            return ToScanResult(Client.InStream(pStream));
        }

        public string StartService()
        {
            return ClamAVClient.StartService();
        }

        public string StopService()
        {
            return ClamAVClient.StopService();
        }

        /// <summary>
        /// Points the config files at the database and log folders, runs freshclam from the ClamAV
        /// folder and reads the new signature count from its update log.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IClamAVUpdateResult UpdateClamAVDatabase()
        {
            IsUpdatingDb = true;
            try
            {
                ClamAVDSettings.UpdateDbAndLogDirInConfigFile();
                FreshClamAVSettings.UpdateDbAndLogDirInConfigFile();
                var lFreshClam = Path.Combine(ClamAVDSettings.ClamAVBinFolder, FreshClamAVSettings.cCYSARENClamAVFreshClamEXE);
                if (!File.Exists(lFreshClam))
                    return new ClamAVUpdateResult(Resources.JAMClamAVHelper_UpdateClamAVDatabase_Couldn_t_find_freshclam_exe_at_path + " " + lFreshClam);
                var lConfig = Path.Combine(ClamAVDSettings.ClamAVBinFolder, FreshClamAVSettings.cCYSARENClamAVFreshClamConf);
                var lInfo = new ProcessStartInfo(lFreshClam, "--config-file=\"" + lConfig + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = ClamAVDSettings.ClamAVBinFolder
                };
                using (var lProcess = Process.Start(lInfo))
                    lProcess.WaitForExit();

                var lLogFile = FreshClamAVSettings.ClamAVUpdateLogFilePath;
                if (!File.Exists(lLogFile))
                    return new ClamAVUpdateResult(Resources.JAMClamAVHelper_UpdateClamAVDatabase_Couldn_t_find_Freshclam_update_log_file_at_path + " " + lLogFile);
                var lSession = LastUpdateSession();
                if (lSession == null)
                    return new ClamAVUpdateResult(Resources.JAMClamAVHelper_UpdateClamAVDatabase_Couldn_t_read_content_of_freshclam_update_log_file_at_path + " " + lLogFile);
                // "Database updated (N signatures) from ..." is logged only when something new came.
                foreach (var lLine in lSession)
                {
                    var lUpdated = Regex.Match(lLine, @"Database updated \((\d+) signatures\)");
                    if (lUpdated.Success)
                        return new ClamAVUpdateResult(int.Parse(lUpdated.Groups[1].Value, CultureInfo.InvariantCulture));
                }
                return new ClamAVUpdateResult(0);
            }
            finally
            {
                IsUpdatingDb = false;
            }
        }

        /// <summary>
        /// Updates the database after the user agreed, if an update is due, and tells the outcome.
        /// </summary>
        /// <returns>true when the database was updated or no update was due</returns>
        public bool UpdateClamAVDialog(bool pShowQuestion)
        {
            if (pShowQuestion && MessageBox.Show(Resources.updateClamAVDBQuestion, Resources.Update, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return false;
            if (!ClamAVUpdater.ClamAVUpdateScheduled())
            {
                MessageBox.Show(Resources.updateClamAVNotNeeded, Resources.information, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            var lResult = UpdateClamAVDatabase();
            if (lResult.HasError)
            {
                MessageBox.Show(Resources.updateClamAVFailed.FormatString(lResult.ErrorMsg), Resources.error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            MessageBox.Show(Resources.updatedClamAVDB, Resources.information, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return true;
        }

        public bool UpdateClamAVQuestionDialog()
        {
            return UpdateClamAVDialog(true);
        }

        /// <summary>
        /// The lines of the last session in freshclam's update log; null without a readable log.
        /// </summary>
        private static string[] LastUpdateSession()
        {
            string[] lLines;
            try
            {
                lLines = File.ReadAllLines(FreshClamAVSettings.ClamAVUpdateLogFilePath);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            var lStart = Array.FindLastIndex(lLines, pLine => pLine.StartsWith(cUpdateStartedLine, StringComparison.Ordinal));
            if (lStart < 0)
                return null;
            var lSession = new string[lLines.Length - lStart];
            Array.Copy(lLines, lStart, lSession, 0, lSession.Length);
            return lSession;
        }

        /// <summary>
        /// Clean and infected replies become their results; anything else an error result, whose
        /// text for a clamd "... ERROR" reply is the reply itself.
        /// </summary>
        private static AntiVirusScanResult ToScanResult(ClamAVCommandResult pResult)
        {
            switch (pResult.CommandResultType)
            {
                case ClamAVCommandResult.ClamAVCommandResultTypes.Clean:
                    return new AntiVirusScanResult(false);
                case ClamAVCommandResult.ClamAVCommandResultTypes.Infected:
                    return new AntiVirusScanResult(true, pResult.VirusDefinition);
                default:
                    return new AntiVirusScanResult(pResult.ErrorMessage.IsNotNullOrEmpty() ? pResult.ErrorMessage : pResult.RawCommandResponse);
            }
        }

        #endregion
    }
}
