#region

using System;
using System.IO;
using Jam.ClamAV.Results;
using Jam.ClamAV.Settings;
using Jam.ExtensionMethods;
using Jam.ServiceProcess;

#endregion

namespace Jam.ClamAV
{
    /// <summary>
    ///     Client for communicating with the ClamAV antivirus service
    /// </summary>
    public class ClamAVClient
    {
        #region Constructors

        /// <summary>
        ///     Initialize a new ClamAV client.
        /// </summary>
        public ClamAVClient(string pClamHostAddress, int pClamHostPort)
        {
            m_ClamAvProtocol = new ClamAVProtocol(pClamHostAddress, pClamHostPort);
        }

        #endregion

        #region Fields

        private ClamAVProtocol m_ClamAvProtocol;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the complete file path to the ClamD service exe file, or an empty string if it cannot be found
        /// </summary>
        public static string ServiceExePath
        {
            get
            {
                if (!Service.IsServiceInstalled(ClamAVDSettings.cClamAVServiceName)) {return string.Empty;}
                var lServicePath = Service.GetPathOfService(ClamAVDSettings.cClamAVServiceName);
                if (lServicePath.IsNullOrEmpty()) {return string.Empty;}
                // The service path can carry arguments after the exe, so it is cut just after the
                // last ".exe". For example, `C:\ClamAV\clamd.exe --foo` finds ".exe" at index 15
                // and keeps 19 characters: `C:\ClamAV\clamd.exe`.
                var lExeIndex = lServicePath.LastIndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                // A missing ".exe" (-1) or one at index 0 leaves no usable file name, so the
                // result is empty.
                if (lExeIndex <= 0) {return string.Empty;}
                var lExePath = lServicePath.Substring(0, lExeIndex + 4);
                // Only a path to a file that exists is returned; anything else gives an empty
                // string.
                if (File.Exists(lExePath)) {return lExePath;}
                return string.Empty;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Reconfigure the client  with a different ClamD service hostname/port.
        /// </summary>
        /// <param name="pClamHostAddress">ClamD service hostname</param>
        /// <param name="pClamHostPort">ClamD service port</param>
        /// <returns>Returns true if it could connect to the new ClamAV service.</returns>
        public bool Reconfigure(string pClamHostAddress, int pClamHostPort)
        {
            // This replaces the protocol for every later call, so the returned value reflects only
            // the new host and port.
            m_ClamAvProtocol = new ClamAVProtocol(pClamHostAddress, pClamHostPort);
            return IsConnected();
        }

        /// <summary>
        ///     Determines whether the ClamD service/client can be contacted.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if it could connect to the ClamD service; otherwise, <c>false</c>.
        /// </returns>
        public bool IsConnected()
        {
            var lPingCommandResult = Ping();
            // Error and Unknown results mean no usable reply came back. Ping is not a scan
            // command, so any parsed reply is of type Response.
            if (lPingCommandResult.CommandResultType != ClamAVCommandResult.ClamAVCommandResultTypes.Response)
                return false;
            // The comparison ignores case because the reply is upper-cased first.
            return Ping().RawCommandResponse.ToUpperInvariant() == "PONG";
        }

        /// <summary>
        ///     Sends a ping-command to the ClamAV service
        /// </summary>
        /// <returns></returns>
        public ClamAVCommandResult Ping()
        {
            return m_ClamAvProtocol.ExecuteCommand(ClamAVProtocol.ClamAVCommands.Ping, null, null);
        }

        /// <summary>
        ///     Get the version of the running ClamAV service
        /// </summary>
        /// <returns>Returns a version command result, contained property "RawCommandResponse" in the commandresult, contains the version string</returns>
        public ClamAVCommandResult Version()
        {
            return m_ClamAvProtocol.ExecuteCommand(ClamAVProtocol.ClamAVCommands.Version, null, null);
        }

        /// <summary>
        ///     Scans the specified file path.
        /// </summary>
        /// <param name="pFilePath">Path of the file to scan</param>
        /// <returns></returns>
        public ClamAVCommandResult Scan(string pFilePath)
        {
            return m_ClamAvProtocol.ExecuteCommand(ClamAVProtocol.ClamAVCommands.Scan, pFilePath, null);
        }

        /// <summary>
        /// Scans a file/stream using the INSTREAM command
        /// </summary>
        /// <param name="pStream">Stream to scan</param>
        /// <returns>ClamAV command result</returns>
        public ClamAVCommandResult InStream(Stream pStream)
        {
            return m_ClamAvProtocol.ExecuteCommand(ClamAVProtocol.ClamAVCommands.Instream, null, pStream);
        }

        /// <summary>
        ///     Gets the stats for the running ClamAV service
        /// </summary>
        /// <returns></returns>
        public ClamAVCommandResult Stats()
        {
            return m_ClamAvProtocol.ExecuteCommand(ClamAVProtocol.ClamAVCommands.Stats, null, null);
        }

        /// <summary>
        ///     Starts the ClamAV service
        /// </summary>
        public static string StartService()
        {
            // Failures are reported as message strings rather than exceptions. Here the message
            // starts with "ERROR:".
            if (!ClamAVProtocol.IsServiceInstalled()) {return "ERROR: ClamD service is not installed";}
            return ClamAVProtocol.StartOrStopService(true);
        }

        /// <summary>
        ///     Stops the ClamAV service
        /// </summary>
        public static string StopService()
        {
            if (!ClamAVProtocol.IsServiceInstalled()) {return "ClamD service is not installed";}
            return ClamAVProtocol.StartOrStopService(false);
        }

        /// <summary>
        /// Determines whether the ClamAV service is currently running
        /// </summary>
        /// <returns><c>true</c> if [is service running]; otherwise, <c>false</c>.</returns>
        public static bool IsServiceRunning()
        {
            // If the service is not installed this returns false without asking whether it is
            // running.
            if (ClamAVProtocol.IsServiceInstalled()) {return ClamAVProtocol.IsServiceRunning();}
            return false;
        }

        /// <summary>
        /// Convenience-method for checking if the ClamD service is installed or not.
        /// </summary>
        /// <returns></returns>
        public static bool IsServiceInstalled()
        {
            return ClamAVProtocol.IsServiceInstalled();
        }

        #endregion
    }
}
