/*
 * Three choices for handling a mail: mark it, delete its attachment, or delete it.
 */
namespace Jam.ClamAV {
  public enum VirusMailBehavior { MarkMail, DeleteAttachment, DeleteMail }
}
