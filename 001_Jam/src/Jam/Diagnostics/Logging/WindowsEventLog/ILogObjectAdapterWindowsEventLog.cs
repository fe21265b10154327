namespace Jam.Diagnostics.Logging.WindowsEventLog
{
    /// <summary>
    /// The object that a log entry carries in its binary data (LogObjectAdapterWindowsEventLog).
    /// </summary>
    public interface ILogObjectAdapterWindowsEventLog
    {
    }
}
