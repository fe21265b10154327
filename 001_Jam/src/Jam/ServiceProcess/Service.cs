using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Jam.ServiceProcess
{
    /// <summary>
    /// Queries and controls Windows services through the service control manager.
    /// </summary>
    public static class Service
    {
        #region Methods

        public static bool IsServiceInstalled(string pServiceName)
        {
            return ServiceController.GetServices().Any(pService => string.Equals(pService.ServiceName, pServiceName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The status of the service; throws InvalidOperationException when it is not installed.
        /// </summary>
        public static ServiceControllerStatus GetServiceStatus(string pServiceName)
        {
            using (var lController = new ServiceController(pServiceName))
                return lController.Status;
        }

        public static bool IsServiceDisabled(string pServiceName)
        {
            using (var lController = new ServiceController(pServiceName))
                return lController.StartType == ServiceStartMode.Disabled;
        }

        /// <summary>
        /// The image path the service runs (arguments may follow it), or an empty string.
        /// </summary>
        public static string GetPathOfService(string pServiceName)
        {
            using (var lKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + pServiceName))
                return lKey == null ? string.Empty : Convert.ToString(lKey.GetValue("ImagePath", string.Empty));
        }

        /// <summary>
        /// Asks a stopped service to start, without waiting for it.
        /// </summary>
        /// <returns>false when the service could not be asked to start</returns>
        public static bool SimpleStartService(string pServiceName)
        {
            try
            {
                using (var lController = new ServiceController(pServiceName))
                {
                    if (lController.Status == ServiceControllerStatus.Stopped)
                        lController.Start();
                    return true;
                }
            }
            catch (InvalidOperationException ex)
            {
                Debug.WriteLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Asks a running service to stop, without waiting for it.
        /// </summary>
        /// <returns>false when the service could not be asked to stop</returns>
        public static bool SimpleStopService(string pServiceName)
        {
            try
            {
                using (var lController = new ServiceController(pServiceName))
                {
                    if (lController.Status != ServiceControllerStatus.Stopped)
                        lController.Stop();
                    return true;
                }
            }
            catch (InvalidOperationException ex)
            {
                Debug.WriteLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sets the start mode through the service control manager's command line (sc.exe).
        /// </summary>
        public static void SetServiceStartMode(string pServiceName, ServiceStartMode pMode)
        {
            var lMode = pMode == ServiceStartMode.Automatic ? "auto" : pMode == ServiceStartMode.Manual ? "demand" : pMode.ToString().ToLowerInvariant();
            using (var lProcess = Process.Start(new ProcessStartInfo("sc.exe", "config \"" + pServiceName + "\" start= " + lMode) { UseShellExecute = false, CreateNoWindow = true }))
                lProcess.WaitForExit();
        }

        #endregion
    }
}
