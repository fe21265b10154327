using System;
using System.Diagnostics;
using System.Security;
using Jam.Diagnostics.SimpleWindowsEventLog;

namespace Jam.Utils
{
    /// <summary>
    /// Writes a message to the configured Windows event log (WindowsEventLog.Log).
    /// </summary>
    public static class SimpleWindowsEventLog
    {
        #region Methods

        public static void Write(string pMessage, EventLogEntryType pType)
        {
            try
            {
                if (!EventLog.SourceExists(WindowsEventLog.Source))
                    EventLog.CreateEventSource(WindowsEventLog.Source, WindowsEventLog.Log);
                EventLog.WriteEntry(WindowsEventLog.Source, pMessage, pType);
            }
            catch (Exception ex) when (ex is SecurityException || ex is InvalidOperationException || ex is ArgumentException)
            {
                // Without the right to create the source the entry goes to the trace listeners.
                Trace.WriteLine(pType + ": " + pMessage);
            }
        }

        #endregion
    }
}
