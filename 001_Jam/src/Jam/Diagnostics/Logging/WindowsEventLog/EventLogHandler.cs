/*
 * Reads a Windows event log in batches through an EventLogReader and keeps the entries in one
 * list, newest first. It also watches the log for new records and can clear the log.
 * ReadNextEventLogEntries appends each batch, while the watcher inserts each new record at the
 * top. Every record passes through ToEntry, which copies the record's hex Binary data into
 * RawData; T decodes that data only when Data is first read. Dispose stops the watcher and
 * releases the reader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Jam.Diagnostics.Logging.WindowsEventLog
{
    /// <summary>
    /// Reads a Windows event log newest first in batches, watches it for new entries and clears it.
    /// Its events are raised on the thread that created it (through its SynchronizationContext).
    /// </summary>
    public class EventLogHandler<T, TData> : IDisposable where T : EventLogEntryBase<TData>, new() where TData : class
    {
        #region Fields

        /// <summary>
        /// Null when the handler is created on a thread without a context; watcher updates then run
        /// on the watcher's pool thread.
        /// </summary>
        private readonly SynchronizationContext m_Context = SynchronizationContext.Current;
        private readonly List<T> m_Entries = new List<T>();
        private readonly string m_LogName;
        private readonly EventLogQuery m_Query;
        private EventLogReader m_Reader;
        private EventLogWatcher m_Watcher;

        #endregion

        #region Constructors

        public EventLogHandler(EventLogQuery pQuery, string pLogName)
        {
            m_Query = pQuery;
            // This changes the caller's query object. It must happen before
            // ReadNextEventLogEntries creates the reader, so that records come newest first.
            m_Query.ReverseDirection = true;
            m_LogName = pLogName;
        }

        #endregion

        #region Events

        public event EventHandler<EventArgs<List<T>>> EntriesAdded;

        public event EventHandler<EventArgs<int>> EntriesCountChanged;

        public event EventHandler<EventArgs<List<T>>> EntriesRemoved;

        public event EventHandler<EventArgs<List<T>>> LoadingDetailsCompleted;

        #endregion

        #region Properties

        /// <summary>
        /// The entries read so far, newest first.
        /// </summary>
        public List<T> Entries
        {
            get { return m_Entries; }
        }

        #endregion

        #region Methods

        public void ClearLog()
        {
            // Clears the log itself through the global session before touching the list. If that
            // call throws, the entries stay as they were. The list is copied before it is cleared,
            // so that EntriesRemoved still carries the old entries.
            EventLogSession.GlobalSession.ClearLog(m_LogName);
            var lRemoved = new List<T>(m_Entries);
            m_Entries.Clear();
            Raise(EntriesRemoved, lRemoved);
            Raise(EntriesCountChanged, 0);
        }

        public void Dispose()
        {
            StopWatcher();
            if (m_Reader != null)
                m_Reader.Dispose();
            m_Reader = null;
        }

        /// <summary>
        /// Reads the next pCount entries (-1: all the rest) after those already read.
        /// </summary>
        public void ReadNextEventLogEntries(int pCount)
        {
            // The reader is kept between calls, so each batch continues after the last record
            // read. Only ResetEventLogReader or Dispose drops it.
            if (m_Reader == null)
                m_Reader = new EventLogReader(m_Query);
            var lRead = new List<T>();
            EventRecord lRecord;
            // Stops at pCount or when ReadEvent returns null at the end of the log. For example,
            // pCount 50 with 30 records left gives 30 entries. pCount 0 reads nothing, but the
            // events are still raised.
            while ((pCount < 0 || lRead.Count < pCount) && (lRecord = m_Reader.ReadEvent()) != null)
            {
                using (lRecord)
                    lRead.Add(ToEntry(lRecord));
            }
            m_Entries.AddRange(lRead);
            // Raises EntriesAdded, then the new total, then LoadingDetailsCompleted, all with the
            // same batch.
            Raise(EntriesAdded, lRead);
            Raise(EntriesCountChanged, m_Entries.Count);
            Raise(LoadingDetailsCompleted, lRead);
        }

        /// <summary>
        /// Forgets the entries read, so reading starts again at the newest.
        /// </summary>
        public void ResetEventLogReader()
        {
            if (m_Reader != null)
                m_Reader.Dispose();
            m_Reader = null;
            m_Entries.Clear();
            Raise(EntriesCountChanged, 0);
        }

        /// <summary>
        /// Adds each entry written from now on at the top of the entries.
        /// </summary>
        public void StartWatcher()
        {
            // A second call keeps the existing watcher.
            if (m_Watcher != null)
                return;
            // Watches the whole log by name, so new records are not filtered by the query given to
            // the constructor.
            m_Watcher = new EventLogWatcher(new EventLogQuery(m_LogName, PathType.LogName));
            m_Watcher.EventRecordWritten += (pSender, pEvent) =>
            {
                if (pEvent.EventRecord == null)
                    return;
                var lEntry = ToEntry(pEvent.EventRecord);
                // The watcher calls on a pool thread; the entries change on the creating thread.
                SendOrPostCallback lAdd = pState =>
                {
                    m_Entries.Insert(0, lEntry);
                    Raise(EntriesAdded, new List<T> { lEntry });
                    Raise(EntriesCountChanged, m_Entries.Count);
                };
                // Without a captured context, the entry is added directly on the pool thread.
                if (m_Context == null)
                    lAdd(null);
                else
                    m_Context.Post(lAdd, null);
            };
            // Records are delivered only after this, with the handler already attached.
            m_Watcher.Enabled = true;
        }

        public void StopWatcher()
        {
            if (m_Watcher == null)
                return;
            m_Watcher.Enabled = false;
            m_Watcher.Dispose();
            m_Watcher = null;
        }

        private void Raise<TArgs>(EventHandler<EventArgs<TArgs>> pHandler, TArgs pValue)
        {
            if (pHandler != null)
                pHandler(this, new EventArgs<TArgs>(pValue));
        }

        /// <summary>
        /// The entry of a record; the binary data is the record's EventData/Binary (hex).
        /// </summary>
        private static T ToEntry(EventRecord pRecord)
        {
            // Reads the first element named "Binary" from the record's XML, which holds the data
            // as hex digits.
            var lBinary = XDocument.Parse(pRecord.ToXml()).Descendants().FirstOrDefault(pElement => pElement.Name.LocalName == "Binary");
            var lHex = lBinary == null ? string.Empty : lBinary.Value;
            // Two hex digits make one byte: "0A1B" gives 0x0A and 0x1B. An odd last digit is
            // dropped by the integer division.
            var lData = new byte[lHex.Length / 2];
            for (var i = 0; i < lData.Length; i++)
                lData[i] = byte.Parse(lHex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            string lMessage;
            try
            {
                lMessage = pRecord.FormatDescription();
            }
            catch (EventLogException)
            {
                // A null message here, like a null from FormatDescription, falls back to the
                // record's property values joined by line breaks.
                lMessage = null;
            }
            // A record without a level counts as Information (4).
            return new T
            {
                Message = lMessage ?? string.Join(Environment.NewLine, pRecord.Properties.Select(pProperty => Convert.ToString(pProperty.Value, CultureInfo.CurrentCulture))),
                TimeCreated = pRecord.TimeCreated,
                Level = (EventLogLevel)(pRecord.Level ?? (byte)EventLogLevel.Information),
                RawData = lData
            };
        }

        #endregion
    }
}
