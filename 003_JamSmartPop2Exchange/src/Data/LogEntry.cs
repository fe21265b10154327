/*
 * Writes application events to a Windows event log and reads them back, with Sp2eLogData as each
 * entry's payload. The COM-visible LogEntry methods turn the COM entry-type enum into
 * EventLogEntryType before handing off to the base class's Write and WriteEntry. The static
 * constructor sets the log names, overflow policy and size before any instance is used. The Forms
 * namespace binds the same payload type to generic log controls and a list view, all hidden from
 * COM.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Jam.Diagnostics;
using Jam.Forms.UserControls;
using Jam.Interop;
using Jam.SmartPop2Exchange.Forms;
using Jam.SmartPop2Exchange.WPF;

// ReSharper disable InconsistentNaming
namespace Jam.SmartPop2Exchange.Data
{
    [ComVisible(true)]
    [Guid("A6BD1BEF-805D-485B-9BA5-18C964959F53")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ILogEntry))]
    public class LogEntry : LogObjectBaseWindowsEventLog<Sp2eLogData>, ILogEntry
    {
        /// <summary>
        /// Reading creates an empty Sp2eLogData on first access, so this getter never returns null;
        /// setting null only resets it to be created again.
        /// </summary>
        public Sp2eLogData LogData { get { return Data ?? (Data = new Sp2eLogData()); } set { Data = value; } }

        static LogEntry() { InitWindowsEventLogName(); }
        
        public static void InitWindowsEventLogName()
        {
            WindowsEventLogName = "SmartPOP2Exchange";
            AlternativeWindowEventLogName = "SP2Exchange";
            // OverwriteAsNeeded with zero retention days lets the oldest entries be overwritten
            // once the log is full.
            WindowsEventLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
            // Raises the size limit to at least 81920 KB but never shrinks a larger one.
            if (WindowsEventLog.MaximumKilobytes < 81920) WindowsEventLog.MaximumKilobytes = 81920;
        }

        protected override bool LogErrorsToWindowsAppLog { get { return false; } }

        public LogEntry(){}
        public LogEntry(string pEventSource, string pEventMessage, Sp2eLogData pData)
            : base(pEventSource, pEventMessage, pData){}

        public void WriteSimpleEntry(string pMessage, EventLogEntryTypeCOM pType, bool pIsDebugInfo)
        {
            Write(pMessage, COMConverter.EnumConvert<EventLogEntryType>(pType), pIsDebugInfo);
        }
        public string GetErrorsOfTheLastMinutes(int pMinutes)
        {
            var lData = new List<Sp2eLogData>();
            var lLogEntryCollection = WindowsEventLog.Entries;
            // Scans newest-first, from the last entry back to the first.
            var lIndex = lLogEntryCollection.Count - 1;
            while (lIndex >= 0)
            {
                // Entries that are not errors are skipped without ending the scan.
                if (lLogEntryCollection[lIndex].EntryType != EventLogEntryType.Error) { lIndex--; continue; }
                // The first error older than the window ends the loop. With pMinutes 5, an error
                // written 6 minutes ago stops it, and older entries are never read.
                if (lLogEntryCollection[lIndex].TimeWritten.AddMinutes(pMinutes) <= DateTime.Now) break;
                var lLogData = DeserializeData(lLogEntryCollection[lIndex]);
                if (lLogData != null) lData.Add(lLogData);
                else lData.Add(new Sp2eLogData{ EventLogEntry = lLogEntryCollection[lIndex]});
                lIndex--;
            }
            // Each item is followed by a newline, and an empty list gives an empty string.
            return lData.Aggregate(new StringBuilder(), (sb, s) => sb.Append(s + Environment.NewLine)).ToString();

        }

        public int EntryCount { get { return WindowsEventLog.Entries.Count; } }

        public void WriteSimpleEntry(string pMessage, EventLogEntryTypeCOM pType)
        {
            Write(pMessage, COMConverter.EnumConvert<EventLogEntryType>(pType));
        }
        public void WriteEntry(EventLogEntryTypeCOM pType)
        {
            // Falls back to the data's message, if there is data, when no event message has been set.
            if (string.IsNullOrEmpty(EventMessage) && Data != null) EventMessage = Data.LogMessage;
            WriteEntry(COMConverter.EnumConvert<EventLogEntryType>(pType));
        }
        public void WriteEntry(EventLogEntryTypeCOM pType, LogLevel pLogLevel)
        {
            // Uses the same message fallback as the one-argument overload, then passes the log
            // level on.
            if (string.IsNullOrEmpty(EventMessage) && Data != null) EventMessage = Data.LogMessage;
            WriteEntry(COMConverter.EnumConvert<EventLogEntryType>(pType), pLogLevel);
        }
    }
}

namespace Jam.SmartPop2Exchange.Forms
{
    using Jam.SmartPop2Exchange.Data;

    [ComVisible(false)]
    public class LogControlBase : LogControlWindowsEventLog<Sp2eLogData>
    {
        public LogControlBase() { }
    }
    [ComVisible(false)]
    public class LogControl : LogControlBase
    {
        public LogControl() { }
    }
    [ComVisible(false)]
    public class LogListView : LogListBaseWindowsEventLog<Sp2eLogData>
    {
        public LogListView() { }
    }
}
