/*
 * Dual COM interface returned by UpdateClamAVDatabase; all three properties are get-only, so
 * callers only read the outcome.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Jam.ClamAV.Results {
  [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("8AA907BE-9C5A-44A0-8010-8AEC7457785D")]
  public interface IClamAVUpdateResult {
    int NewSignatureCount { get; }
    bool HasError { get; }
    string ErrorMsg { get; }
  }
}
