using System.Windows.Forms;
using Jam.Utils;
using System.Runtime.CompilerServices;

using Jam.ClamAV.Results;

namespace Jam.ClamAV {
  /// <summary>
  /// Handlers receive the updater that raised the event as the sender.
  /// </summary>
  public delegate void ClamAVUpdaterAfterUpdateEvent(ClamAVUpdater pSender);
}
