using System;
using System.IO;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using Jam.ClamAV.Results;

// NOTE: Strange enough but the "Guid" and "InterfaceType" attribute affect the C++ caller of this assembly: if they are missing,
// C++ caller recieves value 0x80040201 (HRESULT == SEVERITY_ERROR && FACILITY_ITF && 0x0201).

namespace Jam.ClamAV {
  /// <summary>
  /// COM clients bind to this fixed IID and to the member order in the dual vtable, so adding
  /// members only at the end keeps existing callers working.
  /// </summary>
  [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("2F49BF93-91FD-40C3-857E-917681CBC65F")]
  public interface IJAMClamAVHelper {
    int GetSignatureCount();
    bool IsUpdatingDb { get; set; }
    string GetJAMClamAVFilePath();
    DateTime GetLastDailyUpdate();
    string GetClamAVVersion();
    bool UpdateClamAVQuestionDialog();
    /// <summary>
    /// The flag decides whether the user is asked before the update starts.
    /// </summary>
    bool UpdateClamAVDialog(bool pShowQuestion);
    [MethodImpl(MethodImplOptions.Synchronized)]
    IClamAVUpdateResult UpdateClamAVDatabase();
    IAntiVirusScanResult ScanFile(string pFilename);
    AntiVirusScanResult ScanFileStream(Stream pStream);
    string StartService();
    string StopService();
    bool IsServiceRunning();
  }
}
