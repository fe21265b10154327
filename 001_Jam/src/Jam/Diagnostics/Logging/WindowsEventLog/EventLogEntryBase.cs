using System;
using System.Xml.Serialization;

namespace Jam.Diagnostics.Logging.WindowsEventLog
{
    /// <summary>
    /// The levels of an event record, with the values Windows gives them.
    /// </summary>
    public enum EventLogLevel
    {
        Critical = 1,
        Error = 2,
        Warning = 3,
        Information = 4,
        Verbose = 5
    }

    /// <summary>
    /// An entry of a Windows event log as the log views show it; TData is the object that the
    /// writer stored in the entry's binary data.
    /// </summary>
    public abstract class EventLogEntryBase<TData> where TData : class
    {
        #region Fields

        private TData m_Data;
        private bool m_DataRead;
        private byte[] m_RawData = new byte[0];

        #endregion

        #region Properties

        /// <summary>
        /// The object stored in the binary data, read on first use; null when there is none.
        /// </summary>
        [XmlIgnore]
        public TData Data
        {
            get
            {
                if (!m_DataRead)
                {
                    m_Data = DeserializeData(m_RawData);
                    m_DataRead = true;
                }
                return m_Data;
            }
        }

        public EventLogLevel Level { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The binary data of the entry (never null).
        /// </summary>
        public byte[] RawData
        {
            get { return m_RawData; }
            set
            {
                m_RawData = value ?? new byte[0];
                m_DataRead = false;
            }
        }

        public DateTime? TimeCreated { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The object of the binary data (never null, maybe empty), or null.
        /// </summary>
        public abstract TData DeserializeData(byte[] pData);

        #endregion
    }
}
