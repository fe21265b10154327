using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jam.SmartPop2Exchange.Data;
using Jam.SmartPop2Exchange.Properties;
using Jam.UI.Logging;

namespace Jam.SmartPop2Exchange.Forms
{
    /// <summary>
    /// The legacy log view: the log's entries, newest first, in a list filtered by the message
    /// filter; a double click opens an entry's properties, which step through the list.
    /// </summary>
    [ComVisible(false)]
    public class Sp2eLogviewWinForms : LogControl, ISp2eLogControl
    {
        private readonly LogListView m_LogList = new LogListView { Dock = DockStyle.Fill };
        private MessageFilter m_MessageFilter = MessageFilter.All;

        public Sp2eLogviewWinForms()
        {
            m_LogList.Columns.Add(new Sp2eLogImageColumn());
            m_LogList.AddTextColumn("LogTime", Resources.Time);
            m_LogList.AddTextColumn("LogMessage", Resources.Message);
            m_LogList.AddTextColumn("AccountName", Resources.AccountName);
            m_LogList.AddTextColumn("AccountType", Resources.AccountType);
            m_LogList.AddTextColumn("MessageSubject", Resources.Subject);
            m_LogList.AddTextColumn("Sender", Resources.Sender);
            m_LogList.AddTextColumn("Recipient", Resources.RecipientColName);
            m_LogList.CellDoubleClick += (pSender, pEvent) =>
            {
                if (pEvent.RowIndex >= 0)
                    ShowEntry(pEvent.RowIndex);
            };
            Controls.Add(m_LogList);
        }

        /// <summary>
        /// The list of the view.
        /// </summary>
        public LogListView LogList
        {
            get { return m_LogList; }
        }

        public void RefreshLog()
        {
            m_LogList.Entries = ReadEntries(IsShown);
        }

        public void SetLogFilter(MessageFilter pLogLevelToShow)
        {
            m_MessageFilter = pLogLevelToShow;
            RefreshLog();
        }

        private bool IsShown(EventLogEntryType pType)
        {
            switch (m_MessageFilter)
            {
                case MessageFilter.WarningsAndErrors:
                    return pType == EventLogEntryType.Error || pType == EventLogEntryType.Warning;
                case MessageFilter.Errors:
                    return pType == EventLogEntryType.Error;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Opens the properties of the entry in list mode; stepping there selects the entry here.
        /// </summary>
        private void ShowEntry(int pIndex)
        {
            var lEntries = m_LogList.Entries;
            using (var lForm = new LogItemPropsForm(pIndexOf => lEntries[pIndexOf], pIndex, lEntries.Count))
            {
                lForm.PropertyChangedEvent += (pSender, pEvent) => m_LogList.CurrentCell = m_LogList.Rows[pEvent.Value].Cells[1];
                lForm.ShowDialog(this);
            }
        }
    }
}
