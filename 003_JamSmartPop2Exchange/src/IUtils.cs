/*
 * Declares the COM interface for restricting a folder's write access; Utils implements it.
 */
using System.Runtime.InteropServices;

namespace Jam.SmartPop2Exchange
{
    [ Guid( "0AC142B8-F47B-49CA-9B42-F458C1A16C94" )]
    [ ComVisible( true ) ]
    public interface IUtils
    {
        void RestrictWriteAccessToCurrentUser( string pFolderPath );
    }
}
