/*
 * Writes SmartPOP2Exchange log entries with and without mail data, reads them back through the
 * WinForms log view and checks its filters, the text form of a log record, and stepping through
 * records in the properties form. Entries go through Sp2eLog, which sets the event log name in its
 * static constructor before any instance exists. The form test reaches private controls by their
 * field names through reflection, so renaming those fields breaks it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Jam.ComponentModel;
using Jam.Diagnostics;
using Jam.SmartPop2Exchange.Data;
using Jam.SmartPop2Exchange.Forms;
using Jam.UI.Logging;
using Xunit;

namespace Jam.Tests
{
    /// <summary>
    /// The product log under Mono's local event log (MONO_EVENTLOG_TYPE, set by servers.sh).
    /// LogEntry itself cannot start here (Mono refuses ModifyOverflowPolicy), so its log is
    /// written through the generic writer it derives from.
    /// </summary>
    public class LogTests
    {
        /// <summary>
        /// Sets the log name for every Sp2eLog before the first one is built; the base gets null as
        /// its first argument.
        /// </summary>
        private class Sp2eLog : LogObjectBaseWindowsEventLog<Sp2eLogData>
        {
            static Sp2eLog()
            {
                WindowsEventLogName = "SmartPOP2Exchange";
            }

            public Sp2eLog(string pMessage, Sp2eLogData pData)
                : base(null, pMessage, pData)
            {
            }
        }

        /// <summary>
        /// Reads a private instance field by name; a wrong name ends in a NullReferenceException,
        /// because GetField then returns null.
        /// </summary>
        private static T Field<T>(object pObject, string pName)
        {
            return (T)pObject.GetType().GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pObject);
        }

        /// <summary>
        /// A POP3 mail record with fixed addresses and the given subject.
        /// </summary>
        private static Sp2eLogData Mail(string pSubject)
        {
            return new Sp2eLogData { AccountName = "pop.example", Sender = "a@example.com", Recipient = "b@example.com", MessageSubject = pSubject, AccountType = AccountType.POP3 };
        }

        [Fact]
        public void Log_EntriesWithDataAreReadBackAndFiltered()
        {
            // The GUID makes each run's message distinct; the read-back checks only its prefix.
            new Sp2eLog(null, null).Write("plain information " + Guid.NewGuid(), EventLogEntryType.Information);
            new Sp2eLog("could not deliver", Mail("Hello")).WriteEntry(EventLogEntryType.Error);
            // Written last, so it comes first in the view, which lists the newest entries first.
            new Sp2eLog("delivered", Mail("Hi")).WriteEntry(EventLogEntryType.Warning, LogLevel.Debug);

            using (var lView = new Sp2eLogviewWinForms())
            {
                lView.RefreshLog();
                var lEntries = lView.LogList.Entries;
                Assert.Equal("delivered", lEntries[0].LogMessage);
                Assert.Equal(EventLogEntryType.Warning, lEntries[0].LogType);
                Assert.Equal("Hi", lEntries[0].MessageSubject);
                Assert.Equal("could not deliver", lEntries[1].LogMessage);
                Assert.Equal(AccountType.POP3, lEntries[1].AccountType);
                Assert.Equal("SmartPOP2Exchange", lEntries[1].LogSource);
                // An entry without data is shown through the entry itself.
                Assert.StartsWith("plain information", lEntries[2].LogMessage);
                Assert.Equal(EventLogEntryType.Information, lEntries[2].LogType);

                // WarningsAndErrors removes the Information entries; Errors keeps only the Error
                // entry, so the undelivered mail comes first.
                lView.SetLogFilter(MessageFilter.WarningsAndErrors);
                Assert.DoesNotContain(lView.LogList.Entries, pEntry => pEntry.LogType == EventLogEntryType.Information);
                lView.SetLogFilter(MessageFilter.Errors);
                Assert.All(lView.LogList.Entries, pEntry => Assert.Equal(EventLogEntryType.Error, pEntry.LogType));
                Assert.Equal("could not deliver", lView.LogList.Entries[0].LogMessage);
            }
        }

        [Fact]
        public void LogData_ToString_PutsErrorsOnSeveralLines()
        {
            var lTime = new DateTime(2026, 12, 14, 10, 0, 0);
            var lError = Mail("Hello");
            lError.LogType = EventLogEntryType.Error;
            lError.LogTime = lTime;
            lError.LogMessage = "could not deliver";
            // An Error record spans lines: type and time, then sender --> recipient and subject,
            // then the message, each continuation line indented by a tab.
            Assert.Equal("Error\t" + lTime + "\t" + Environment.NewLine + "\ta@example.com --> b@example.com :\tHello" + Environment.NewLine + "\tcould not deliver" + Environment.NewLine, lError.ToString());

            var lInfo = new Sp2eLogData { LogTime = lTime, LogMessage = "started" };
            // Other types stay on one tab-separated line with empty mail fields.
            Assert.Equal("Information\t" + lTime + "\t\tstarted\t", lInfo.ToString());
        }

        [Fact]
        public void LogItemPropsForm_StepsWithinTheList()
        {
            var lEntries = new List<Sp2eLogData> { Mail("first"), Mail("second"), Mail("third") };
            // Each record gets its own message and a time one minute apart, so the form's fields
            // show which record is on screen.
            for (var i = 0; i < lEntries.Count; i++)
            {
                lEntries[i].LogMessage = "message " + i;
                lEntries[i].EventTime = new DateTime(2026, 12, 14, 10, i, 0);
            }
            var lMoves = new List<int>();
            // The form fetches records by index through the delegate, starting at index 0 of 3.
            using (var lForm = new LogItemPropsForm(pIndex => lEntries[pIndex], 0, lEntries.Count))
            {
                // Each step raises PropertyChangedEvent with the new index, and the indexes are
                // collected in order.
                lForm.PropertyChangedEvent += (pSender, pEvent) => lMoves.Add(pEvent.Value);
                // Buttons click only on a shown form (under Xvfb here).
                lForm.Show();
                // The message appears in the rich text box, and the time box contains the record's
                // long time.
                Assert.Equal("message 0", Field<RichTextBox>(lForm, "rTBLogItemProp").Text);
                Assert.Contains(lEntries[0].EventTime.ToLongTimeString(), Field<TextBox>(lForm, "tBLogTime").Text);
                // Forward goes to lower indexes: none below 0.
                Field<Button>(lForm, "bForwardMail").PerformClick();
                // From index 0 the forward click does nothing; the three backward clicks give 1,
                // then 2, then nothing at the last index, so the moves are {1, 2}.
                for (var i = 0; i < 3; i++)
                    Field<Button>(lForm, "bBackward").PerformClick();
                Assert.Equal(new[] { 1, 2 }, lMoves);
                Assert.Equal("message 2", Field<RichTextBox>(lForm, "rTBLogItemProp").Text);
                Assert.Equal("third", Field<TextBox>(lForm, "tBSubject").Text);
                // The Up key steps like the forward button and shows the entry.
                typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lForm, new object[] { new KeyEventArgs(Keys.Up) });
                // From index 2, Up steps forward to index 1, whose subject is second.
                Assert.Equal("second", Field<TextBox>(lForm, "tBSubject").Text);
            }
        }
    }
}
