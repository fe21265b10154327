// STAND-IN for the Windows service control manager (the framework's System.ServiceProcess), which
// Mono has only as members that throw NotImplementedException on Linux. It declares the types and
// members the project calls, over a small table of services read from the file that the
// environment variable JAM_SERVICE_TABLE names, one service a line, tab-separated:
//   Name <TAB> TCP port <TAB> pid file <TAB> start command (run by /bin/sh) [<TAB> start mode]
// A listed service is installed; it is Running when its port accepts a connection, StartPending
// while the process of its pid file lives but the port is still closed, else Stopped.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace System.ServiceProcess
{
    /// <summary>The states of a service, with the framework's values.</summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    /// <summary>The start modes of a service, with the framework's values.</summary>
    public enum ServiceStartMode
    {
        Boot = 0,
        System = 1,
        Automatic = 2,
        Manual = 3,
        Disabled = 4
    }

    /// <summary>Thrown by WaitForStatus when the status is not reached in time.</summary>
    [Serializable]
    public class TimeoutException : SystemException
    {
        public TimeoutException(string pMessage)
            : base(pMessage)
        {
        }
    }

    /// <summary>A service of the table, controlled as the service control manager would.</summary>
    public class ServiceController : IDisposable
    {
        #region Fields

        public const string cTableVariable = "JAM_SERVICE_TABLE";
        private readonly string m_ServiceName;

        #endregion

        #region Constructors

        public ServiceController(string pName)
        {
            m_ServiceName = pName;
        }

        #endregion

        #region Properties

        public string ServiceName
        {
            get { return m_ServiceName; }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                var lEntry = Entry;
                if (PortAccepts(int.Parse(lEntry[1])))
                    return ServiceControllerStatus.Running;
                return ProcessId(lEntry) > 0 ? ServiceControllerStatus.StartPending : ServiceControllerStatus.Stopped;
            }
        }

        public ServiceStartMode StartType
        {
            get
            {
                var lEntry = Entry;
                return lEntry.Length > 4 ? (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), lEntry[4], true) : ServiceStartMode.Manual;
            }
        }

        private string[] Entry
        {
            get
            {
                var lEntry = ReadTable().FirstOrDefault(pLine => string.Equals(pLine[0], m_ServiceName, StringComparison.OrdinalIgnoreCase));
                if (lEntry == null)
                    throw new InvalidOperationException(string.Format("Service {0} was not found on computer '.'.", m_ServiceName));
                return lEntry;
            }
        }

        #endregion

        #region Methods

        public static ServiceController[] GetServices()
        {
            return ReadTable().Select(pLine => new ServiceController(pLine[0])).ToArray();
        }

        public void Start()
        {
            var lEntry = Entry;
            if (StartType == ServiceStartMode.Disabled)
                throw new InvalidOperationException(string.Format("Cannot start service {0} on computer '.'. The service is disabled.", m_ServiceName));
            if (Status != ServiceControllerStatus.Stopped)
                throw new InvalidOperationException(string.Format("Cannot start service {0} on computer '.'. An instance of the service is already running.", m_ServiceName));
            var lInfo = new ProcessStartInfo("/bin/sh", "-c \"" + lEntry[3].Replace("\"", "\\\"") + "\"") { UseShellExecute = false };
            Process.Start(lInfo);
        }

        public void Stop()
        {
            var lId = ProcessId(Entry);
            if (lId <= 0)
                throw new InvalidOperationException(string.Format("Cannot stop service {0} on computer '.'. The service has not been started.", m_ServiceName));
            Process.Start(new ProcessStartInfo("kill", "-TERM " + lId) { UseShellExecute = false }).WaitForExit();
        }

        public void WaitForStatus(ServiceControllerStatus pDesiredStatus, TimeSpan pTimeout)
        {
            var lEnd = DateTime.UtcNow + pTimeout;
            while (Status != pDesiredStatus)
            {
                if (DateTime.UtcNow >= lEnd)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        public void Dispose()
        {
        }

        private static IEnumerable<string[]> ReadTable()
        {
            var lTable = Environment.GetEnvironmentVariable(cTableVariable);
            if (string.IsNullOrEmpty(lTable) || !File.Exists(lTable))
                return new string[0][];
            return File.ReadAllLines(lTable).Select(pLine => pLine.Split('\t')).Where(pLine => pLine.Length >= 4).ToList();
        }

        private static bool PortAccepts(int pPort)
        {
            using (var lClient = new TcpClient())
            {
                try
                {
                    lClient.Connect("127.0.0.1", pPort);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        /// <summary>The id of the living process that the pid file names, or 0.</summary>
        private static int ProcessId(string[] pEntry)
        {
            int lId;
            try
            {
                if (!File.Exists(pEntry[2]) || !int.TryParse(File.ReadAllText(pEntry[2]).Trim(), out lId))
                    return 0;
            }
            catch (IOException)
            {
                // The service removed its pid file while stopping.
                return 0;
            }
            return Directory.Exists("/proc/" + lId) ? lId : 0;
        }

        #endregion
    }
}
