/*
 * Delegate signature for handlers that receive the ClamAVUpdater as sender.
 */
namespace Jam.ClamAV {
  public delegate void ClamAVUpdaterAfterUpdateEvent(ClamAVUpdater pSender);
}
