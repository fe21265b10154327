/*
 * Declares two COM dual interfaces. ISp2eLogControl offers a log refresh and a message filter.
 * ISp2eLogview combines it with ICOMUserControl and adds an entry count, clearing, a maximum event
 * log size and a test exception.
 */
using System.Runtime.InteropServices;
using Jam.Interop;
using Jam.Interop.UI;
using Jam.UI.Logging;

namespace Jam.SmartPop2Exchange
{
    [ Guid( "A1C3EEEB-9041-4790-AAFD-81450D1C3036" ) ]
    [ ComVisible( true ), InterfaceType( ComInterfaceType.InterfaceIsDual ) ]
    public interface ISp2eLogview : ICOMUserControl, ISp2eLogControl
    {
        int EntryCount { get; }
        void ClearLog();
        long MaximumEventLogSize { get; set; }
        void ThrowTestException();
    }


    [ Guid( "A1C3EEEB-9041-4790-AAFD-81450D1C3046" ) ]
    [ ComVisible( true ), InterfaceType( ComInterfaceType.InterfaceIsDual ) ]
    public interface ISp2eLogControl
    {
        void RefreshLog();
        void SetLogFilter( MessageFilter pLogLevelToShow );
    }
}
