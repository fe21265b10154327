/*
 * Binds the generic log image cell to Sp2eLogData without adding members.
 */
using Jam.ComponentModel;
using Jam.SmartPop2Exchange.Data;

namespace Jam.SmartPop2Exchange.Forms
{
    public class Sp2eLogImageCell : LogImageCell<Sp2eLogData>
    {
    }
}
