using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Jam.Diagnostics;
using Jam.Diagnostics.Logging.WindowsEventLog;

namespace Jam.Forms.UserControls
{
    /// <summary>
    /// The WinForms view of a product log (LogObjectBaseWindowsEventLog&lt;T&gt;.WindowsEventLog).
    /// </summary>
    public class LogControlWindowsEventLog<T> : UserControl where T : LogObjectAdapterWindowsEventLog, new()
    {
        #region Methods

        /// <summary>
        /// The entries of the log whose type passes the filter, newest first: the data each
        /// carries, or data made from the entry itself.
        /// </summary>
        protected static List<T> ReadEntries(Predicate<EventLogEntryType> pShow)
        {
            var lEntries = new List<T>();
            var lLogEntries = LogObjectBaseWindowsEventLog<T>.WindowsEventLog.Entries;
            for (var i = lLogEntries.Count - 1; i >= 0; i--)
            {
                var lEntry = lLogEntries[i];
                if (!pShow(lEntry.EntryType == 0 ? EventLogEntryType.Information : lEntry.EntryType))
                    continue;
                lEntries.Add(LogObjectBaseWindowsEventLog<T>.DeserializeData(lEntry) ?? new T { EventLogEntry = lEntry });
            }
            return lEntries;
        }

        #endregion
    }

    /// <summary>
    /// The list of a log view: one row an entry, read only.
    /// </summary>
    public class LogListBaseWindowsEventLog<T> : DataGridView where T : LogObjectAdapterWindowsEventLog
    {
        #region Constructors

        public LogListBaseWindowsEventLog()
        {
            AutoGenerateColumns = false;
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The entries shown.
        /// </summary>
        public List<T> Entries
        {
            get { return (List<T>)DataSource ?? new List<T>(); }
            set { DataSource = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a text column showing that property of the entries.
        /// </summary>
        public void AddTextColumn(string pProperty, string pHeader)
        {
            Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = pProperty, HeaderText = pHeader, AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells });
        }

        #endregion
    }
}
