/*
 * Turns the raw data bytes of an event log record into Sp2eLogData for the generic entry base
 * class.
 */
using Jam.ComponentModel;
using Jam.Diagnostics.Logging.WindowsEventLog;
using Jam.SmartPop2Exchange.Data;
using Jam.UI.Logging;
using Jam.Utils;

namespace Jam.SmartPop2Exchange.WPF
{
    public class Sp2eLogEntry : EventLogEntryBase<Sp2eLogData>
    {
        public override Sp2eLogData DeserializeData( byte[] pData )
        {
            Sp2eLogData result = null;
            // An empty array yields null without any attempt to convert. Any exception thrown
            // while converting is caught, so unreadable bytes also yield null.
            if ( pData.Length > 0 )
            {
                try
                {
                    result = Converting.ByteArrayToObject<Sp2eLogData>( pData );
                }
                catch ( System.InvalidOperationException ) { }
                catch ( System.Exception ) { }
            }
            return result;
        }
    }
}
