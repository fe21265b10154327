using System;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;
using Jam.Diagnostics.Logging.WindowsEventLog;
using Jam.Utils;

namespace Jam.Diagnostics
{
    /// <summary>
    /// Writes entries to a Windows event log of the product, each carrying its data object (T,
    /// serialized as XML) as the entry's binary data, and reads that data back.
    /// </summary>
    public abstract class LogObjectBaseWindowsEventLog<T> : ILogWindowsEventLog where T : LogObjectAdapterWindowsEventLog
    {
        #region Fields

        private static string m_AlternativeWindowEventLogName;
        private static EventLog m_WindowsEventLog;
        private static string m_WindowsEventLogName = "Application";

        #endregion

        #region Constructors

        protected LogObjectBaseWindowsEventLog()
        {
        }

        protected LogObjectBaseWindowsEventLog(string pEventSource, string pEventMessage, T pData)
        {
            EventSource = pEventSource;
            EventMessage = pEventMessage;
            Data = pData;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The log of the set name (or, when that cannot be made, of the alternative name); the log
        /// and its source are created when missing.
        /// </summary>
        public static EventLog WindowsEventLog
        {
            get
            {
                if (m_WindowsEventLog == null)
                    m_WindowsEventLog = OpenLog(m_WindowsEventLogName, m_AlternativeWindowEventLogName);
                return m_WindowsEventLog;
            }
        }

        public T Data { get; set; }

        public string EventMessage { get; set; }

        /// <summary>
        /// The source to write under; the log's own source when empty.
        /// </summary>
        public string EventSource { get; set; }

        /// <summary>
        /// The name to use when the log of WindowsEventLogName cannot be made.
        /// </summary>
        protected static string AlternativeWindowEventLogName
        {
            set { m_AlternativeWindowEventLogName = value; }
        }

        /// <summary>
        /// The name of the log; setting it makes WindowsEventLog open that log.
        /// </summary>
        protected static string WindowsEventLogName
        {
            set
            {
                if (m_WindowsEventLogName == value)
                    return;
                m_WindowsEventLogName = value;
                m_WindowsEventLog = null;
            }
        }

        /// <summary>
        /// Whether errors are also written to the Windows application log.
        /// </summary>
        protected virtual bool LogErrorsToWindowsAppLog
        {
            get { return true; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The data object that the entry carries, or null when it carries none (or none of T).
        /// </summary>
        public static T DeserializeData(EventLogEntry pEntry)
        {
            if (pEntry.Data == null || pEntry.Data.Length == 0)
                return null;
            try
            {
                var lData = Converting.ByteArrayToObject<T>(pEntry.Data);
                lData.LogSource = pEntry.Source;
                return lData;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes a message without data.
        /// </summary>
        public void Write(string pMessage, EventLogEntryType pType)
        {
            Write(pMessage, pType, false);
        }

        /// <summary>
        /// Writes a message without data; pIsDebugInfo marks it as debug information.
        /// </summary>
        public void Write(string pMessage, EventLogEntryType pType, bool pIsDebugInfo)
        {
            WriteToLog(pMessage, pType, pIsDebugInfo ? LogLevel.Debug : LogLevel.Normal, null);
        }

        /// <summary>
        /// Writes EventMessage with Data as the entry's binary data.
        /// </summary>
        public void WriteEntry(EventLogEntryType pType)
        {
            WriteEntry(pType, LogLevel.Normal);
        }

        public void WriteEntry(EventLogEntryType pType, LogLevel pLogLevel)
        {
            byte[] lData = null;
            if (Data != null)
            {
                Data.LogType = pType;
                Data.LogTime = DateTime.Now;
                if (string.IsNullOrEmpty(Data.LogMessage))
                    Data.LogMessage = EventMessage;
                using (var lStream = new System.IO.MemoryStream())
                {
                    new XmlSerializer(Data.GetType()).Serialize(lStream, Data);
                    lData = lStream.ToArray();
                }
            }
            WriteToLog(EventMessage, pType, pLogLevel, lData);
        }

        private static EventLog OpenLog(string pLogName, string pAlternativeName)
        {
            try
            {
                if (!EventLog.SourceExists(pLogName))
                    EventLog.CreateEventSource(pLogName, pLogName);
                return new EventLog(pLogName, ".", pLogName);
            }
            catch (ArgumentException)
            {
                // e.g. a log whose first eight characters another log already uses
                if (string.IsNullOrEmpty(pAlternativeName))
                    throw;
                return OpenLog(pAlternativeName, null);
            }
        }

        private void WriteToLog(string pMessage, EventLogEntryType pType, LogLevel pLogLevel, byte[] pData)
        {
            var lLog = WindowsEventLog;
            var lSource = string.IsNullOrEmpty(EventSource) ? lLog.Source : EventSource;
            // The log's own source exists since OpenLog; only another source may need creating.
            if (lSource != lLog.Source && !EventLog.SourceExists(lSource))
                EventLog.CreateEventSource(lSource, lLog.Log);
            EventLog.WriteEntry(lSource, pMessage ?? string.Empty, pType, 0, (short)pLogLevel, pData);
            if (pType == EventLogEntryType.Error && LogErrorsToWindowsAppLog)
                Utils.SimpleWindowsEventLog.Write(pMessage, pType);
        }

        #endregion
    }
}
