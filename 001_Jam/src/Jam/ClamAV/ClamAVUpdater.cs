#region

using System;
using System.Threading;
using System.Windows.Forms;
using Jam.ClamAV.Results;
using Jam.ExtensionMethods;

#endregion

namespace Jam.ClamAV
{
    /// <summary>
    /// Runs a signature database update on a separate thread and reports the outcome through the
    /// callback.
    /// </summary>
    public class ClamAVUpdater
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the ClamAVUpdater class
        /// </summary>
        /// <param name="pCallBackMethod">
        ///     Method to call when the database update has ended
        /// </param>
        public ClamAVUpdater(Action<ClamAVUpdater> pCallBackMethod)
        {
            m_CallBackMethod = pCallBackMethod;
        }

        #endregion

        #region Fields

        private readonly Action<ClamAVUpdater> m_CallBackMethod;

        private string m_ErrorMessage;
        /// <summary>
        /// This flag is static, so it is shared by all instances and stops ClamAVUpdateScheduled
        /// from reporting an update as due.
        /// </summary>
        private static bool m_UpdateRunning;

        /// <summary>
        /// Guards the check and the setting of m_UpdateRunning.
        /// </summary>
        private static readonly object m_UpdateLock = new object();

        /// <summary>
        /// Determines how often ClamAV should be automatically updated in hours.
        /// </summary>
        private static int m_UpdateClamAVInterval = 24;
        private static DateTime m_LastInternalUpdateTime;
        private bool m_UpdateSucceeded;

        #endregion

        #region Properties

        /// <summary>
        ///     Determines if a ClamAV unpdate is currently in process
        /// </summary>
        public static bool UpdateRunning
        {
            get { return m_UpdateRunning; }
        }

        /// <summary>
        /// Returns the Date for the last Update that was performed by Clam AV running as Service
        /// if no such date is known, the date of the last update performed by this class is returned instead
        /// </summary>
        public static DateTime LastClamAVUpdateCheck
        {
            get
            {
                //Update performed by anti virus updater
                var lUpdateDate = JAMClamAVHelper.Instance.GetLastDailyUpdate();
                if (lUpdateDate != DateTime.MinValue) {return lUpdateDate;}
                //last update performed by this class
                return m_LastInternalUpdateTime;
            }
        }

        /// <summary>
        /// Update the ClamAV database in this interval in hors
        /// </summary>
        public static int UpdateClamAVInterval
        {
            get { return m_UpdateClamAVInterval; }
            set { m_UpdateClamAVInterval = value; }
        }

        /// <summary>
        ///     Determines if there were any errors during the last update
        /// </summary>
        public bool UpdateSucceeded
        {
            get { return m_UpdateSucceeded; }
        }

        /// <summary>
        ///     If an error occured during the update-process of the ClamAV database, the message
        ///     for that error will be found here.
        /// </summary>
        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks if an update is scheduled
        /// </summary>
        /// <returns></returns>
        public static bool ClamAVUpdateScheduled()
        {
            //no need to update if update are already running
            if (m_UpdateRunning) {return false;}
            var lDate = LastClamAVUpdateCheck;
            bool lLastUpdateExists;
            // For example, with the last check at 08:00 and an interval of 24, no update is due
            // until 08:00 the next day.
            lLastUpdateExists = lDate.AddHours(UpdateClamAVInterval) > DateTime.Now;
            if (lLastUpdateExists) {return false;}
            // Both the service's date and this class's own last success must be older than the
            // interval. If this class has never succeeded, its time is DateTime.MinValue and this
            // part is always true.
            return m_LastInternalUpdateTime.AddHours(UpdateClamAVInterval) < DateTime.Now;
        }

        /// <summary>
        ///     Updates the database of known antivirus signatures for ClamAV
        /// </summary>
        /// <param name="pMethod"></param>
        public static void UpdateClamAVDataBaseAsync(Action<ClamAVUpdater> pMethod)
        {
            // Nothing is started while the helper reports that a database update is already in
            // progress.
            if (JAMClamAVHelper.Instance.IsUpdatingDb) { return; }

            new ClamAVUpdater(pMethod).UpdateClamAVAsync();
        }

        /// <summary>
        ///     Async-method of the database update.
        /// </summary>
        public void UpdateClamAVAsync()
        {
            var lUpdateThread = new Thread(InnerUpdate);
            lUpdateThread.Start();
        }

        /// <summary>
        /// Does the actual update operation
        /// </summary>
        private void InnerUpdate()
        {
            IClamAVUpdateResult lDbUpdateResult = null;
            // The check and the flag are taken under one lock, so only one of two updates started
            // together runs; the other returns without touching the flag.
            lock (m_UpdateLock)
            {
                if (m_UpdateRunning || JAMClamAVHelper.Instance.IsUpdatingDb) {return;}
                m_UpdateRunning = true;
            }
            try
            {
                // The finally block clears the flag on every path.
                lDbUpdateResult = JAMClamAVHelper.Instance.UpdateClamAVDatabase();
                m_UpdateSucceeded = !lDbUpdateResult.HasError;
                m_ErrorMessage = lDbUpdateResult.ErrorMsg;
                // The internal time moves forward only on a successful update.
                if (m_UpdateSucceeded)
                {
                    //last time WE updated ClamAV (as background thread)
                    m_LastInternalUpdateTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.ToString();
            }
            finally { m_UpdateRunning = false; }
            // The callback runs on the worker thread and only after the flag is cleared. An early
            // return at the check skips it. An exception still reaches it, with
            // UpdateSucceeded false.
            m_CallBackMethod(this);
        }

        #endregion
    }
}
