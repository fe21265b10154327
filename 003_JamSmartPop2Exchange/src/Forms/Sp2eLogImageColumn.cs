/*
 * Declares a log image column type bound to Sp2eLogData rows and Sp2eLogImageCell cells.
 */
using Jam.ComponentModel;
using Jam.SmartPop2Exchange.Data;

namespace Jam.SmartPop2Exchange.Forms
{
  public class Sp2eLogImageColumn: LogImageColumn<Sp2eLogData, Sp2eLogImageCell>
  {
    public Sp2eLogImageColumn()
    {
    }
  }
}
