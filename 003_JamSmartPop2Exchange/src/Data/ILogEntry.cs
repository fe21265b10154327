/*
 * Declares the COM dual interface for a log writer that extends ILogWindowsEventLog. Callers can
 * write simple message entries, with or without a debug flag, or write entries by event type and
 * optional log level. They can also get and set LogData, read the entry count, and fetch recent
 * errors as a string.
 */
using System;
using System.Runtime.InteropServices;
using Jam.Diagnostics;
using Jam.Interop;

namespace Jam.SmartPop2Exchange.Data
{
    [ Guid( "A43DAF15-DC66-4A87-8978-A076C730CE39" )]
    [ ComVisible( true ), InterfaceType( ComInterfaceType.InterfaceIsDual ) ]
    public interface ILogEntry : ILogWindowsEventLog
    {
        string GetErrorsOfTheLastMinutes( int pMinutes );
        int EntryCount { get; }

        void WriteSimpleEntry( string pMessage, EventLogEntryTypeCOM pType );
        void WriteSimpleEntry( string pMessage, EventLogEntryTypeCOM pType, bool pIsDebugInfo );

        Sp2eLogData LogData { get; set; }

        void WriteEntry( EventLogEntryTypeCOM pType );
        void WriteEntry( EventLogEntryTypeCOM pType, LogLevel pLogLevel );
    }
}
