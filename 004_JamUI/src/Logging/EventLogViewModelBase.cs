/*
 * Shows the entries of a Windows event log in a WPF collection view and lets the user filter,
 * group, clear, export, import and copy them. The log handler is created lazily from the name
 * GetEventLogName returns, on first use of EventLogHandler, which the constructor's FullRefresh
 * triggers. The handler's events drive the view: large batches rebuild it, small batches are
 * throttled by time and by a timer, and removals, filter changes and the timer refresh it.
 * LogLoadSize sets how many entries are read, and IsAutoUpdating starts or stops the handler's
 * watcher. Derived classes supply clipboard copying, the grouping description and the property
 * window.
 */
namespace Jam.UI.Logging
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Diagnostics.Eventing.Reader;
  using System.IO;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Input;

  using Commands;
  using Diagnostics;
  using Diagnostics.Logging;
  using Diagnostics.Logging.WindowsEventLog;
  using Diagnostics.SimpleWindowsEventLog;
  using ExtensionMethods;
  using Forms;
  using IO;
  using Observables;
  using Observables.Attributes;
  using Preferences;
  using Properties;
  using Reflection;
  using Windows.Input;

  public abstract partial class EventLogViewModelBase<T, TData> : ObservableObject, IDisposable where T : EventLogEntryBase<TData>, new() where TData : class, ILogObjectAdapterWindowsEventLog
  {
    #region Fields
    /// <summary>
    /// Batch size for LoadNextEntries, and the threshold in EventLogHandlerEntriesAdded that
    /// decides between rebuilding the view and a throttled refresh.
    /// </summary>
    private const int cEntriesToRead = 1000;

    /// <summary>
    /// Cleared whenever the view is rebuilt from a large batch, and set again when the handler
    /// raises LoadingDetailsCompleted.
    /// </summary>
    private bool m_AllDetailsLoaded;

    private ICommand m_ClearEventLogCommand;
    /// <summary>
    /// Starts as an empty view so bindings and the Refresh calls have a view before the first batch
    /// arrives.
    /// </summary>
    private ICollectionView m_CollectionViewSourceEntries = new ListCollectionView(new List<T>());
    private ICommand m_CopySelectedEntriesCommand;

    private EventLogHandler<T, TData> m_EventLogHandler;
    private ICommand m_ExportEventLogCommand;
    private ICommand m_FullRefreshCommand;
    private ICommand m_ImportEventLogCommand;
    /// <summary>
    /// True by default, so the handler starts its watcher as soon as it is created.
    /// </summary>
    private bool m_IsAutoUpdating = true;
    private bool m_IsFiltered;
    private bool m_IsItemsGrouping;
    /// <summary>
    /// Starts at DateTime.MinValue and is set on each throttled or timer refresh.
    /// </summary>
    private DateTime m_LastEntryAddTime;
    private LogLoadSize m_LogLoadSize;
    private Collection<LogLoadSize> m_LogLoadSizes;
    private MessageFilter m_MessageFilter;
    private Collection<MessageFilter> m_MessageFilters;

    /// <summary>
    /// Entries reported by small batches that no refresh has shown yet. Both refresh paths reset it
    /// to zero.
    /// </summary>
    private int m_NotYetAddedEntriesCount;

    /// <summary>
    /// Shows the entries still pending once the throttle time has passed, when no later batch
    /// does.
    /// </summary>
    private readonly System.Windows.Threading.DispatcherTimer m_PendingEntriesTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(700) };

    private ICommand m_OpenEventViewerCommand;
    private ICommand m_OpenPropertiesCommand;
    private ObservableCollection<T> m_SelectedEntries = new ObservableCollection<T>();

    private Visibility m_ShowFilter;
    private ICommand m_ToggleWatcherCommand;
    private bool m_Disposed;

    #endregion

    protected EventLogViewModelBase()
    {
      // These defaults must be set before FullRefresh, because loading reads LogLoadSize to decide
      // how many entries to fetch.
      this.m_MessageFilter = MessageFilter.All;
      this.m_LogLoadSize = LogLoadSize.VerySmall;
      this.m_PendingEntriesTimer.Tick += this.PendingEntriesTimerTick;

      // Creates the handler through the EventLogHandler property. GetEventLogName is virtual and
      // runs here, before a derived constructor body, so an override must not rely on fields that
      // body sets.
      this.FullRefresh();
    }

    /// <summary>
    /// The finalizer passes false, so it only marks the object disposed and does not touch the
    /// handler or the timer.
    /// </summary>
    ~EventLogViewModelBase() { this.Dispose(false); }

    #region Properties

    #region General

    [Observable]
    public bool AllDetailsLoaded
    {
      get
      {
        // In the designer details count as loaded whatever the field holds.
        if (IsInDesignMode)
          return true;
        else
          return this.m_AllDetailsLoaded;
      }
      set
      {
        if (this.m_AllDetailsLoaded != value)
        {
          this.m_AllDetailsLoaded = value;
          this.OnPropertyChanged(() => this.AllDetailsLoaded);
        }
      }
    }

    #region Commands

    #region ClearEventLogCommand

    public ICommand ClearEventLogCommand
    {
      get
      {
        if (this.m_ClearEventLogCommand == null)
        {
          this.m_ClearEventLogCommand = new DelegateCommand(
                  delegate ()
                  {
                    // Cancel is the default button, so pressing Enter does not clear the log.
                    MessageBoxResult choice = MessageBox.Show(Resources.EventLogViewModel_ClearEventLogCommand_Are_you_sure_that_you_want_to_clear_the_complete_event_log_, Resources.EventLogViewModel_ClearEventLogCommand_Clear_the_event_log_, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                    // Without a log name there is no handler and no log to clear.
                    if (choice == MessageBoxResult.OK && this.EventLogHandler != null)
                    {
                      this.EventLogHandler.ClearLog();
                      // After clearing, the reader is reset and entries are reloaded up to
                      // LogLoadSize, so the view matches the emptied log.
                      this.FullRefresh();
                    }
                  });
        }

        return this.m_ClearEventLogCommand;
      }
    }

    #endregion

    #region CollectionViewSourceEntries

    public ICollectionView CollectionViewSourceEntries
    {
      get { return this.m_CollectionViewSourceEntries; }
      set
      {
        this.m_CollectionViewSourceEntries = value;
        this.OnPropertyChanged(() => this.CollectionViewSourceEntries);
      }
    }

    #endregion       

    #region CopySelectedEntriesCommand

    public ICommand CopySelectedEntriesCommand
    {
      get
      {
        if (this.m_CopySelectedEntriesCommand == null)
        {
          this.m_CopySelectedEntriesCommand = new DelegateCommand(
            delegate ()
            {
              // Passes the live selection collection. The derived class decides the format.
              this.CopyEntriesToClipboard(this.SelectedEntries);
            });
        }

        return this.m_CopySelectedEntriesCommand;
      }
    }

    #endregion

    /// <summary>
    /// Read from the handler's entry list. EventLogHandlerEntriesCountChanged raises its change
    /// notification.
    /// </summary>
    [Observable]
    public int EntryCount
    {
      // Without a log name there is no handler and no entry.
      get { return this.EventLogHandler == null ? 0 : this.EventLogHandler.Entries.Count; }
    }

    #region ExportEventLogCommand

    public ICommand ExportEventLogCommand
    {
      get
      {
        if (this.m_ExportEventLogCommand == null)
        {
          this.m_ExportEventLogCommand = new DelegateCommand(
            delegate ()
            {
              // Without a log name there is no handler and nothing to export.
              if (this.EventLogHandler == null)
                return;
              Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
              {
                Filter = FileFilter.GetFilterString(FileFilters.SimpleXMLFileFilter)
              };

              // ShowDialog returns null or false when the dialog is dismissed. Either way nothing
              // is written.
              bool? result = saveFileDialog.ShowDialog();
              if (!result.HasValue)
                return;
              if (!result.Value)
                return;

              using (new CursorSwitch())
              {
                string xmlFilename = saveFileDialog.FileName;
                // Exports every entry the handler holds, not only those the current filter lets
                // through.
                SaveEntriesAsXml(this.EventLogHandler.Entries, xmlFilename);
              }
            });
        }

        return this.m_ExportEventLogCommand;
      }
    }

    #endregion

    #region FullRefreshCommand

    public ICommand FullRefreshCommand
    {
      get
      {
        if (this.m_FullRefreshCommand == null)
        {
          this.m_FullRefreshCommand = new DelegateCommand(
            p =>
            {
              // The parameter is treated as a Visibility, and any other value does nothing. A
              // refresh happens only on becoming visible, and only when auto-updating is off or no
              // entry is loaded yet. For example, turning visible with auto-updating on and 50
              // entries loaded skips the reload.
              Visibility? visibility = p as Visibility?;
              if (visibility != null)
              {
                if (visibility == Visibility.Visible)
                {
                  if (!this.IsAutoUpdating || this.EntryCount <= 0)
                  {
                    this.FullRefresh();
                  }
                }
              }
            }, p =>
              {
                return this != null;
              });
        }

        return this.m_FullRefreshCommand;
      }
    }

    #endregion

    #region ImportEventLogButtonVisibility

    public Visibility ImportEventLogButtonVisibility
    {
      get
      {
        // Always Hidden, whatever the state.
        return Visibility.Hidden;
      }
    }

    #endregion

    #region ImportEventLogCommand

    public ICommand ImportEventLogCommand
    {
      get
      {
        if (this.m_ImportEventLogCommand == null)
        {
          this.m_ImportEventLogCommand = new DelegateCommand(
            delegate ()
            {
              // Uses the Windows Forms dialog, which is disposed after use.
              using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
              {
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                  string xmlFilename = openFileDialog.FileName;
                  using (new CursorSwitch())
                  {
                    // Replaces the whole view with one built from the file's entries alone.
                    this.LoadEntriesFromXML(xmlFilename);
                  }
                }
              }
            });
        }

        return this.m_ImportEventLogCommand;
      }
    }

    #endregion

    [Observable]
    public bool IsAutoUpdating
    {
      get
      {
        return this.m_IsAutoUpdating;
      }
      set
      {
        if (this.m_IsAutoUpdating != value)
        {
          this.m_IsAutoUpdating = value;
          // Reload first so events missed while the watcher was stopped are picked up, then resume
          // watching. Without a log name there is no handler and no watcher.
          if (this.m_IsAutoUpdating)
          {
            // Reloading comes before restarting the watcher. StartWatcher and StopWatcher are
            // called only when a handler exists.
            this.FullRefresh();
            if (this.EventLogHandler != null)
              this.EventLogHandler.StartWatcher();
          }
          else if (this.EventLogHandler != null)
          {
            this.EventLogHandler.StopWatcher();
          }

          this.OnPropertyChanged(() => this.IsAutoUpdating);
        }
      }
    }

    [Observable]
    public bool IsFiltered
    {
      get
      {
        return this.m_IsFiltered;
      }
      set
      {
        if (this.m_IsFiltered != value)
        {
          this.m_IsFiltered = value;
          this.OnPropertyChanged(() => this.IsFiltered);
        }
      }
    }

    [Observable]
    public bool IsItemsGrouping
    {
      get
      {
        return m_IsItemsGrouping;
      }
      set
      {
        if (this.m_IsItemsGrouping != value)
        {
          this.m_IsItemsGrouping = value;
          if (!this.m_IsItemsGrouping)
          {
            // Removing all group descriptions returns the view to a flat list.
            this.CollectionViewSourceEntries.GroupDescriptions.Clear();
          }
          else
          {
            using (new CursorSwitch())
            {
              // Clearing first keeps exactly one group description on the view even if one was
              // already present.
              this.CollectionViewSourceEntries.GroupDescriptions.Clear();
              this.CollectionViewSourceEntries.GroupDescriptions.Add(GetDefaultPropertyGroupDescription());
            }
          }

          this.OnPropertyChanged(() => this.IsItemsGrouping);
        }
      }
    }

    [Observable]
    public LogLoadSize LogLoadSize
    {
      get
      {
        return this.m_LogLoadSize;
      }
      set
      {
        if (this.m_LogLoadSize != value)
        {
          this.m_LogLoadSize = value;
          this.OnPropertyChanged(() => this.LogLoadSize);
          // Only the shortfall is read, so lowering the size never removes entries already loaded.
          this.LoadEntriesUpToLogLoadSize();
        }
      }
    }

    public Collection<LogLoadSize> LogLoadSizes
    {
      get
      {
        if (this.m_LogLoadSizes == null)
        {
          this.m_LogLoadSizes = new Collection<LogLoadSize>();
          // Built once, on first access, with one item per enum value in the order Enum.GetValues
          // returns them.
          foreach (LogLoadSize logLoadSize in Enum.GetValues(typeof(LogLoadSize)))
          {
            this.m_LogLoadSizes.Add(logLoadSize);
          }
        }

        return this.m_LogLoadSizes;
      }
    }

    [Observable]
    public MessageFilter MessageFilter
    {
      get
      {
        return this.m_MessageFilter;
      }
      set
      {
        if (this.m_MessageFilter != value)
        {
          this.m_MessageFilter = value;
          this.OnPropertyChanged(() => this.MessageFilter);
          // Refreshing the view makes it run its filter again against the new MessageFilter.
          this.OnFilterChanged();
        }
      }
    }

    public Collection<MessageFilter> MessageFilters
    {
      get
      {
        if (this.m_MessageFilters == null)
        {
          this.m_MessageFilters = new Collection<MessageFilter>();
          foreach (MessageFilter messageFilter in Enum.GetValues(typeof(MessageFilter)))
          {
            this.m_MessageFilters.Add(messageFilter);
          }
        }

        return this.m_MessageFilters;
      }
    }

    #region OpenEventViewerCommand

    public ICommand OpenEventViewerCommand
    {
      get
      {
        if (this.m_OpenEventViewerCommand == null)
        {
          this.m_OpenEventViewerCommand = new DelegateCommand(
            delegate ()
            {
              // Starts the system Event Viewer through Files.Exec.
              Files.Exec(@"eventvwr.exe");
              return;
            });
        }

        return this.m_OpenEventViewerCommand;
      }
    }

    #endregion

    #region OpenPropertiesCommand

    public ICommand OpenPropertiesCommand
    {
      get
      {
        if (this.m_OpenPropertiesCommand == null)
        {
          this.m_OpenPropertiesCommand = new DelegateCommand(
            delegate ()
            {
              // Stays null when nothing is selected, so ShowPropertyWindow must accept null. With
              // several selected, only the first is shown.
              T entry = null;
              if (this.SelectedEntries.Count > 0)
              {
                entry = this.SelectedEntries.First();
              }

              ShowPropertyWindow(entry);
            });
        }

        return this.m_OpenPropertiesCommand;
      }
    }

    #endregion

    /// <summary>
    /// Replacing the collection raises a change notification so bound controls pick up the new
    /// instance.
    /// </summary>
    public ObservableCollection<T> SelectedEntries
    {
      get { return this.m_SelectedEntries; }
      set
      {
        if (this.m_SelectedEntries != value)
        {
          this.m_SelectedEntries = value;
          this.OnPropertyChanged(() => this.SelectedEntries);
        }
      }
    }

    public Visibility ShowFilter
    {
      get
      {
        return this.m_ShowFilter;
      }
      set
      {
        this.m_ShowFilter = value;
      }
    }

    #region ToggleWatcherCommand

    public ICommand ToggleWatcherCommand
    {
      get
      {
        if (this.m_ToggleWatcherCommand == null)
        {
          this.m_ToggleWatcherCommand = new DelegateCommand(
            delegate ()
            {
              // The watcher is switched directly here, and then again through the IsAutoUpdating
              // setter.
              if (!this.IsAutoUpdating)
              {
                this.EventLogHandler.StartWatcher();
                this.IsAutoUpdating = true;
              }
              else
              {
                this.EventLogHandler.StopWatcher();
                this.IsAutoUpdating = false;
              }
            });
        }

        return this.m_ToggleWatcherCommand;
      }
    }

    #endregion

    #endregion

    #region Abstract EventLogHandler

    /// <summary>
    /// Created on first access and cached afterwards. A blank log name returns null without
    /// caching, so every later access asks GetEventLogName again, and callers must handle null.
    /// </summary>
    private EventLogHandler<T, TData> EventLogHandler
    {
      get
      {
        if (this.m_EventLogHandler != null) return this.m_EventLogHandler;

        string eventLogName = this.GetEventLogName();
        if (string.IsNullOrWhiteSpace(eventLogName)) return null;

        // The "*" query selects all events of the named log.
        EventLogQuery eventLogQuery = new EventLogQuery(eventLogName, PathType.LogName, "*");

        this.m_EventLogHandler = new EventLogHandler<T, TData>(eventLogQuery, eventLogName);
        // These subscriptions tie the view model to the handler's batches, removals, count changes
        // and detail loading, which the private handlers below react to.
        this.m_EventLogHandler.EntriesAdded += this.EventLogHandlerEntriesAdded;
        this.m_EventLogHandler.EntriesRemoved += this.EventLogHandlerEntriesRemoved;
        this.m_EventLogHandler.EntriesCountChanged += this.EventLogHandlerEntriesCountChanged;
        this.m_EventLogHandler.LoadingDetailsCompleted += (sender, list) =>
          {
            // Set back to false whenever a large batch rebuilds the view.
            this.AllDetailsLoaded = true;
          };

        // A new handler follows the current auto-update setting right away.
        if (this.IsAutoUpdating)
        {
          this.m_EventLogHandler.StartWatcher();
        }

        return this.m_EventLogHandler;
      }
    }

    #endregion

    #endregion

    #endregion

    #region EventHandler implementation

    public void Dispose()
    {
      this.Dispose(true);
      // Cleanup has already run, so the finalizer is not needed.
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Methods

    public void FullRefresh()
    {
      // Without a log name there is no handler and nothing to load.
      if (this.EventLogHandler == null)
        return;
      // The reader is reset before loading, so reading starts over rather than continuing from the
      // previous position.
      this.EventLogHandler.ResetEventLogReader();
      this.LoadEntriesUpToLogLoadSize();
    }

    public void LoadEntriesFromXML(string pFilename)
    {
      var tmpList = new List<T>();
      if (File.Exists(pFilename))
      {
        // T and List<T> are passed as the known types for deserialization. A missing file leaves
        // the list empty, and the view shows nothing.
        tmpList.AddRange(File.ReadAllText(pFilename).DeserializeFromXML<List<T>>(new List<Type> { typeof(T), typeof(List<T>) }));
      }

      // The new view has no filter or grouping attached, and it is not tied to the handler's entry
      // list.
      this.CollectionViewSourceEntries = new ListCollectionView(tmpList);
    }

    public void LoadNextEntries()
    {
      // Reads the next batch of cEntriesToRead entries past those already read.
      this.EventLogHandler.ReadNextEventLogEntries(cEntriesToRead);
    }

    /// <summary>
    /// Unlike LoadEntriesUpToLogLoadSize, this reads the full LogLoadSize count whatever is already loaded.
    /// </summary>
    public void ReadMaxEventLog()
    {
      // The enum value is cast to int and used as the number of entries to read.
      this.EventLogHandler.ReadNextEventLogEntries((int)this.LogLoadSize);
    }

    protected virtual void Dispose(bool pDisposing)
    {
      if (!this.m_Disposed)
      {
        // Only the explicit Dispose path touches the managed handler, if one was created, and
        // the timer. The finalizer path skips them.
        if (pDisposing)
        {
          if (this.m_EventLogHandler != null)
            this.m_EventLogHandler.Dispose();
          this.m_PendingEntriesTimer.Stop();
        }
        this.m_Disposed = true;
      }
    }

    protected abstract void CopyEntriesToClipboard(IEnumerable<T> pEntries);
    protected abstract PropertyGroupDescription GetDefaultPropertyGroupDescription();

    /// <summary>
    /// In the designer the "Application" log is used. Otherwise the name comes from
    /// WindowsEventLog.Log.
    /// </summary>
    protected virtual string GetEventLogName()
    {
      if (IsInDesignMode)
        return "Application";
      else
        return WindowsEventLog.Log;
    }

    protected abstract void ShowPropertyWindow(T pEntry);

    private static void SaveEntriesAsXml(IEnumerable<T> pEntries, string pFilename)
    {
      // The entries are serialized to one XML string and then written to the file.
      string tmpXml = pEntries.SerializeAsXML();
      tmpXml.SaveToTxtFile(pFilename, true, false);
    }

    private void EventLogHandlerEntriesAdded(
      object pSender,
      EventArgs<List<T>> pE)
    {
      // A batch of at least cEntriesToRead entries, or any batch while fewer than that many
      // entries are loaded, rebuilds the view. For example, a batch of 1000 rebuilds it, while a
      // batch of 5 with 1500 entries loaded takes the throttled path below.
      if (pE.ReferencedObject != null && (pE.ReferencedObject.Count >= cEntriesToRead || this.EntryCount < cEntriesToRead))
      {
        this.AllDetailsLoaded = false;

        // A new view over the handler's entry list carries no settings, so grouping and the filter
        // are attached again before it replaces the old one.
        ICollectionView tmpView = new ListCollectionView(this.EventLogHandler.Entries);
        if (this.IsItemsGrouping)
        {
          tmpView.GroupDescriptions.Add(this.GetDefaultPropertyGroupDescription());
        }

        tmpView.Filter = this.ApplyFilter;
        this.CollectionViewSourceEntries = tmpView;
      }
      else if (pE.ReferencedObject != null)
      {
        // Small batches are throttled. The view refreshes only when more than 700 ms have passed
        // since the last refresh or more than 10 entries are pending. For example, 3 entries
        // arriving 200 ms after a refresh wait, and a later batch pushing the pending count to 12
        // triggers the refresh. m_LastEntryAddTime starts at DateTime.MinValue, so the first
        // throttled batch always refreshes. Entries left waiting are shown by the timer once the
        // 700 ms have passed.
        this.m_NotYetAddedEntriesCount += pE.ReferencedObject.Count;
        var now = DateTime.Now;
        var diff = now.Subtract(this.m_LastEntryAddTime);
        if (diff.TotalMilliseconds > 700 || this.m_NotYetAddedEntriesCount > 10)
        {
          // Refresh shows the pending entries, because the view already wraps the handler's list.
          this.CollectionViewSourceEntries.Refresh();
          this.m_NotYetAddedEntriesCount = 0;
          this.m_LastEntryAddTime = DateTime.Now;
        }
        else if (!this.m_PendingEntriesTimer.IsEnabled)
        {
          this.m_PendingEntriesTimer.Start();
        }
      }
    }

    private void PendingEntriesTimerTick(object pSender, EventArgs pE)
    {
      // Stopping first makes each Start a single delayed tick. Nothing is refreshed if a throttled
      // refresh already cleared the pending count.
      this.m_PendingEntriesTimer.Stop();
      if (this.m_NotYetAddedEntriesCount > 0)
      {
        this.CollectionViewSourceEntries.Refresh();
        this.m_NotYetAddedEntriesCount = 0;
        this.m_LastEntryAddTime = DateTime.Now;
      }
    }

    private void EventLogHandlerEntriesRemoved(object pSender, EventArgs<List<T>> pE)
    {
      // The view wraps the handler's list, so a refresh is enough to drop the removed entries.
      this.CollectionViewSourceEntries.Refresh();
    }

    private void LoadEntriesUpToLogLoadSize()
    {
      // Reads only the shortfall, and never a negative count. For example, a LogLoadSize worth 500
      // with 200 entries loaded reads 300 more, and with 700 loaded it reads 0. EntryCount is 0
      // when there is no handler.
      int tmpNumberOfEntriesToLoad = Math.Max((int)this.LogLoadSize - this.EntryCount, 0);
      if (this.EventLogHandler != null)
        this.EventLogHandler.ReadNextEventLogEntries(tmpNumberOfEntriesToLoad);
    }

    private void OnFilterChanged()
    {
      // Refresh makes the view evaluate its Filter delegate again for every entry.
      this.CollectionViewSourceEntries.Refresh();
    }

    private void EventLogHandlerEntriesCountChanged(object sender, EventArgs<int> count)
    {
      // Forwards the handler's count change as a change of EntryCount so bindings read the new
      // count.
      this.OnPropertyChanged(() => this.EntryCount);
    }
    #endregion
  }
}
