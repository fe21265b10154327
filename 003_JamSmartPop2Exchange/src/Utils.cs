/*
 * Exposes folder access restriction to COM clients, with IUtils as the default interface, by
 * passing the path straight to ADUtils.RestrictNtfsAccessToCurrentUser.
 */
using System.Runtime.InteropServices;
using Jam.ActiveDirectory;
using Jam.SmartPop2Exchange.WPF;

namespace Jam.SmartPop2Exchange
{
    [ Guid( "E8385ED1-FFCF-457A-A806-E8CBF5C6CAA9" )]
    [ ComDefaultInterface( typeof( IUtils ) ), ComVisible( true )]
    public class Utils : IUtils
    {
        public void RestrictWriteAccessToCurrentUser( string pFolderPath )
        {
            ADUtils.RestrictNtfsAccessToCurrentUser( pFolderPath );
        }
    }
}
