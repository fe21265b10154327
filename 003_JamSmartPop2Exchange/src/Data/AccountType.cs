/*
 * Enumerates account kinds, starting with None, as a COM-visible enum whose member order fixes
 * each value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Jam.SmartPop2Exchange.Data
{
    [ Guid( "A9341F4A-EC06-4392-BA3D-753B35EF7264" )]
    [ ComVisible( true ) ]
    public enum AccountType
    {
        None, SMTP, POP3, IMAP, RSS,
        Pickup
    }
}
