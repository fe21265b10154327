/*
 * Exposes a COM-visible user control that shows entries from a Windows event log, choosing between
 * a WinForms view added to its own Controls list and a WPF view handed to the container. Which
 * view is used is decided once, from a LegacyLog command-line parameter or an OS major version
 * below 6. Refresh and filter calls are forwarded to the current view through a shared
 * ISp2eLogControl field. Entry count, clearing and maximum size act on the event log directly.
 */
using System;

using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Jam.ComponentModel;
using Jam.Diagnostics;
using Jam.Interop.UI;
using Jam.SmartPop2Exchange.Data;
using Jam.UI.Logging;
using Jam.Utils;
using Jam.SmartPop2Exchange.Forms;
using Jam.SmartPop2Exchange.WPF;
using Jam.Interop;

namespace Jam.SmartPop2Exchange
{
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.None)]
  [ComDefaultInterface(typeof(ISp2eLogview))]
  [ComSourceInterfaces(typeof(ISp2eLogControl))]
  [Guid("5DC4A7FE-4BA8-424E-81C6-8C1460CEF0E7")]
  public class Sp2eLogview : COMUserControlBase, ISp2eLogview
  {
    #region Constructors
    public Sp2eLogview()
      : base(true)
    {
      // Registers this assembly and the RemoteResource assembly as resource lookup sources.
      RemoteResource.Default.AddResourceSource(System.Reflection.Assembly.GetExecutingAssembly());
      RemoteResource.Default.AddResourceSource(typeof(RemoteResource).Assembly);
    }
    #endregion

    #region Properties
    public int EntryCount
    {
      get
      {
        return LogObjectBaseWindowsEventLog<Sp2eLogData>.WindowsEventLog.Entries.Count;
      }
    }

    /// <summary>
    /// Null until UseWinForms is first read, then caches the decision so later reads give the same
    /// view choice.
    /// </summary>
    bool? m_UseWinForms;
    bool UseWinForms
    {
      get
      {
        if (m_UseWinForms == null)
          m_UseWinForms = CommandLineParser.ContainsParam("LegacyLog") || Environment.OSVersion.Version.Major < 6;
        return m_UseWinForms.Value;
      }
    }
    #endregion

    #region Methods

    protected override void InitializeCustomComponents()
    {
      LogEntry.InitWindowsEventLogName();
      base.InitializeCustomComponents();

      // In WPF mode nothing is created here; the view comes from WpfControl instead.
      if (UseWinForms)
      {
        m_Sp2eLogviewWinForm = new Sp2eLogviewWinForms
        {
          Parent = this,
          Dock = DockStyle.Fill,
        };
        m_Sp2eLogControl = m_Sp2eLogviewWinForm;
        this.Controls.Add(m_Sp2eLogviewWinForm);
      }
    }

    #region ISp2eLogControl Implementation
    Sp2eLogviewWinForms m_Sp2eLogviewWinForm;
    ISp2eLogControl m_Sp2eLogControl;

    public override System.Windows.UIElement WpfControl
    {
      get
      {
        // Each read builds a new WPF view and repoints m_Sp2eLogControl at it, so forwarding
        // targets the latest one.
        if (UseWinForms)
          return null;
        // the WPF control is hosted by the container, it is not added to the Control list
        Sp2eLogviewWPF wpfControl = new Sp2eLogviewWPF();
        m_Sp2eLogControl = wpfControl.Sp2eLogControl;
        return wpfControl;
      }
    }

    /// <summary>
    /// In WPF mode this needs WpfControl to have been read first, since m_Sp2eLogControl is
    /// otherwise unset.
    /// </summary>
    public void RefreshLog()
    {
      m_Sp2eLogControl.RefreshLog();
    }

    public void SetLogFilter(MessageFilter pLogLevelToShow)
    {
      m_Sp2eLogControl.SetLogFilter(pLogLevelToShow);
    }

    // this function can be used in testing when need to clear the log
    public void ClearLog()
    {
      LogObjectBaseWindowsEventLog<Sp2eLogData>.WindowsEventLog.Clear();
    }

    public long MaximumEventLogSize
    {
      get
      {
        return LogObjectBaseWindowsEventLog<Sp2eLogData>.WindowsEventLog.MaximumKilobytes;
      }
      set
      {
        // Rounds down to a multiple of 64: for example, 1000 leaves remainder 40 and stores 960.
        long remainder = value % 64;
        LogObjectBaseWindowsEventLog<Sp2eLogData>.WindowsEventLog.MaximumKilobytes = value - remainder;
      }
    }

    /// <summary>
    /// Used for testing of Error Handler in Production environment
    /// </summary>
    public void ThrowTestException()
    {
      throw new TestException();
    }
    #endregion
    #endregion

    #region Component Designer generated code
    
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // Sp2eLogview
      // 
      this.Name = "Sp2eLogview";
      this.Size = new System.Drawing.Size(1595, 1003);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
