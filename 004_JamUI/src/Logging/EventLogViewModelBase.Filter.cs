namespace Jam.UI.Logging
{
  using Diagnostics.Logging.WindowsEventLog;

  /// <summary>
  /// The filter of the entries view.
  /// </summary>
  public abstract partial class EventLogViewModelBase<T, TData>
  {
    /// <summary>
    /// Whether the entry passes the message filter: all, warnings and errors, or errors only
    /// (critical entries count as errors).
    /// </summary>
    private bool ApplyFilter(object pEntry)
    {
      var entry = pEntry as T;
      if (entry == null)
        return false;
      switch (this.MessageFilter)
      {
        case MessageFilter.WarningsAndErrors:
          return entry.Level == EventLogLevel.Critical || entry.Level == EventLogLevel.Error || entry.Level == EventLogLevel.Warning;
        case MessageFilter.Errors:
          return entry.Level == EventLogLevel.Critical || entry.Level == EventLogLevel.Error;
        default:
          return true;
      }
    }
  }
}
