/*
 * COM-visible dual interface for a scan outcome, returned by IJAMClamAVHelper.ScanFile; every
 * property is settable, so callers can fill it in.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Jam.ClamAV.Results {
  [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("B75D51FA-B870-4888-8C29-1949D8EB57B2")]
  public interface IAntiVirusScanResult {
    bool Infected { get; set; }
    string VirusDefinition { get; set; }
    bool HasError { get; set; }
    string ErrorMsg { get; set; }
  }
}
