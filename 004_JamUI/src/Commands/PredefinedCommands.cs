/*
 * Exposes four application-wide commands as static properties. Each is built once in the static
 * constructor as a DelegateCommand wrapping a parameterless action. Only the license-key command
 * has a can-execute check, so it is disabled while the licensing instance reports itself
 * unavailable; the other three always report executable. The maintenance command puts the language
 * code into the download address and opens it, falling back to a message and the clipboard.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Jam.UI.Properties;
using Jam.ExtensionMethods;
using Jam.IO;
using Jam.Security;
using Jam.Forms.CheckForUpdate;

namespace Jam.UI.Commands
{
  /// <summary>
  /// Implements predefined standard commands (singelton)
  /// </summary>
  public static class PredefinedCommands
  {
    private static readonly                ICommand cApplicationShutdownCommand;
    private static readonly                ICommand cChangeLicenseKeyCommand;
    private static readonly                ICommand cCheckForUpdateCommand;
    private static readonly                ICommand cExtendMaintenanceCommand;
    /// <summary>
    /// The {0} placeholder receives the two-letter language code from the resources.
    /// </summary>
    private const           string                  cCustomerDownloadURL = "https://downloads.example/customers/downloads.php?language={0}";

    /// <summary>
    /// Command to shutdown wpf application
    /// </summary>
    public static ICommand ApplicationShutdownCommand
    {
      get { return cApplicationShutdownCommand; }
    }


    /// <summary>
    /// Command to change license key
    /// </summary>
    public static ICommand ChangeLicenseKeyCommand
    {
      get { return cChangeLicenseKeyCommand; }
    }


    /// <summary>
    /// Command to check for update
    /// </summary>
    public static ICommand CheckForUpdateCommand
    {
      get { return cCheckForUpdateCommand; }
    }


    /// <summary>
    /// Command to extend maintenance
    /// </summary>
    public static ICommand ExtendMaintenanceCommand
    {
      get { return cExtendMaintenanceCommand; }
    }
    
    
    /// <summary>
    /// Extend maintenance
    /// </summary>
    private static void ExtendMaintenance()
    {
      // A resource code of "de", for example, makes the address end in "language=de".
      string fUrl = cCustomerDownloadURL.FormatStringInv(Resources.TwoLetterIsoCode);
      
      try
      {
        Files.Exec("open", fUrl, true);
      }
      catch (Win32Exception)
      {
        // If starting the address fails with a Win32 error, the user is told and the address is
        // copied so it can be pasted by hand.
        MessageBox.Show(Jam.Properties.Resources.AboutDialog_OpenBrowserError, string.Empty);
        Clipboard.SetText(fUrl);
      }
    }
    
    
    /// <summary>
    /// This runs before any property is first read, so the getters never return an unassigned
    /// field.
    /// </summary>
    static PredefinedCommands()
    {
      cApplicationShutdownCommand = new DelegateCommand(()               => Application.Current.Shutdown());
      cChangeLicenseKeyCommand    = new DelegateCommand(()               => Armadillo.Instance.QuerySerialDialog(),                      () => Armadillo.Instance.IsAvailable());
      // Passes the main window's native handle to the update dialog, so
      // Application.Current.MainWindow must be set when the command executes.
      cCheckForUpdateCommand      = new DelegateCommand(()               => CheckForUpdate.ShowDialog(new WindowInteropHelper(Application.Current.MainWindow).Handle));
      cExtendMaintenanceCommand   = new DelegateCommand(()               => ExtendMaintenance());
    }
  }
}
