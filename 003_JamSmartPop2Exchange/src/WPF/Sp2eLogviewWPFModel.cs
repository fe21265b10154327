/*
 * Acts as the view model behind the log view, built on EventLogViewModelBase with Sp2eLogEntry
 * records. Its overrides name the event log to read, group entries by account, open a modal
 * property dialog for one entry, and copy given entries to the clipboard as one tab-separated line
 * each. It also implements ISp2eLogControl, so COM callers can force a full refresh or replace the
 * message filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Jam.ExtensionMethods;
using Jam.SmartPop2Exchange.Data;
using Jam.SmartPop2Exchange.Forms;
using Jam.UI.Logging;
using System.Diagnostics.CodeAnalysis;

namespace Jam.SmartPop2Exchange.WPF
{
    public class Sp2eLogviewWPFModel : EventLogViewModelBase<Sp2eLogEntry, Sp2eLogData> , ISp2eLogControl
    {
        [SuppressMessage( "Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources" )]
        public Sp2eLogviewWPFModel()
        {           
            // The filter area starts hidden; SetLogFilter still changes the filter from code.
            ShowFilter = Visibility.Collapsed;
        }

        /// <summary>
        /// The log that LogEntry writes to (the name InitWindowsEventLogName set, or its alternative).
        /// </summary>
        protected override string GetEventLogName()
        {
            // In design mode the base class's name is returned, so LogEntry is not read.
            return IsInDesignMode ? base.GetEventLogName() : LogEntry.WindowsEventLog.Log;
        }

        private LogItemPropsForm m_LogItemPropsForm;
        protected override void ShowPropertyWindow( Sp2eLogEntry pEntry )
        {
            // A new form is built for every request and shown modally, so this call blocks until
            // the form closes; the field only keeps the latest form.
            m_LogItemPropsForm = new LogItemPropsForm( pEntry );
            m_LogItemPropsForm.ShowDialog();
        }

        protected override PropertyGroupDescription GetDefaultPropertyGroupDescription()
        {
            // The path reaches through each entry's Data to its AccountGUID, so entries are
            // grouped by account.
            return new PropertyGroupDescription( propertyName: "Data.AccountGUID" );
        }

        protected override void CopyEntriesToClipboard( System.Collections.Generic.IEnumerable<Sp2eLogEntry> pEntries )
        {
            StringBuilder allEntries = new StringBuilder();

            foreach ( Sp2eLogEntry entry in pEntries )
            {
                StringBuilder currentEntry = new StringBuilder();

                // Append timestamp
                currentEntry.Append( entry.TimeCreated + " \t" );

                // Append message
                string msg = entry.Message;
                var data = entry.Data;
                // When Data was deserialized, its LogMessage replaces the event message. Without
                // data, the plain message is kept and all data fields below are skipped.
                if ( data != null )
                {
                    msg = data.LogMessage;
                }
                // Each field ends with a space and a tab. An entry with data thus gives time,
                // message, subject, sender, recipient, account name and account type in that
                // order; an entry without data gives only time and message.
                currentEntry.Append( msg + " \t" );

                // Append message data
                if ( data != null ) currentEntry.Append( data.MessageSubject + " \t" );

                // Append sender and recipient, if present
                if ( data != null ) currentEntry.Append( data.Sender + " \t" );
                if ( data != null ) currentEntry.Append( data.Recipient + " \t" );

                // Append account name and type, if present
                if ( data != null ) currentEntry.Append( data.AccountName + " \t" );
                if ( data != null ) currentEntry.Append( data.AccountType + " \t" );

                // Append the entire line to the string builder for the entire log.
                allEntries.AppendLine( currentEntry.ToString().ToOneLine( ";" ) );
            }

            // Set data to clipboard.
            Clipboard.SetText( allEntries.ToString() );
        }

        public void RefreshLog()
        {
            // Delegates to the base class's full refresh, so COM callers reach it through
            // ISp2eLogControl.
            base.FullRefresh();
        }


        public void SetLogFilter( Jam.UI.Logging.MessageFilter pLogLevelToShow )
        {
            // Replaces the current filter with the given one through the base MessageFilter
            // property.
            this.MessageFilter = pLogLevelToShow;
        }
    }
}
