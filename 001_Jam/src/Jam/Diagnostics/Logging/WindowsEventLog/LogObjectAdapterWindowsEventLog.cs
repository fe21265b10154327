using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Jam.Diagnostics.Logging.WindowsEventLog
{
    /// <summary>
    /// The object a log entry carries in its binary data: the entry's message, time, type and
    /// source, and what a derived class adds. XmlSerializer writes and reads it.
    /// </summary>
    [Serializable]
    public class LogObjectAdapterWindowsEventLog : ILogObjectAdapterWindowsEventLog
    {
        #region Fields

        private EventLogEntryType m_LogType = EventLogEntryType.Information;

        #endregion

        #region Properties

        /// <summary>
        /// Sets message, time, type and source from an entry of the log (not serialized).
        /// </summary>
        [XmlIgnore]
        public EventLogEntry EventLogEntry
        {
            get { return m_EventLogEntry; }
            set
            {
                m_EventLogEntry = value;
                if (value == null)
                    return;
                LogMessage = value.Message;
                LogTime = value.TimeGenerated;
                LogType = value.EntryType == 0 ? EventLogEntryType.Information : value.EntryType;
                LogSource = value.Source;
            }
        }

        [NonSerialized]
        private EventLogEntry m_EventLogEntry;

        public string LogMessage { get; set; }

        /// <summary>
        /// The source that wrote the entry (taken from the entry, not serialized).
        /// </summary>
        [XmlIgnore]
        public string LogSource { get; internal set; }

        public DateTime LogTime { get; set; }

        public EventLogEntryType LogType
        {
            get { return m_LogType; }
            set { m_LogType = value; }
        }

        #endregion
    }
}
