/*
 * Opens the remote help web page from the resources when Alt+F12 is released in the attached
 * window, and marks that key event as handled.
 */
using System.Windows;
using System.Windows.Input;
using Jam.IO;
using Jam.UI.Properties;
using System.Windows.Interactivity;

namespace Jam.UI.Behaviors
{
  /// <summary>
  /// Opens online help web page on alt+F12
  /// </summary>
  public class OpenRemoteHelpWebPageBehavior : Behavior<Window>
  {
    protected override void OnAttached()
    {
      base.OnAttached();

      Window window = AssociatedObject;

      window.KeyUp += (sender, args) => 
      { 
        // While Alt is held, WPF reports F12 in SystemKey rather than in Key.
        if (args.SystemKey != Key.F12)
          return;
        
        if ((Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt)
          return;

        Files.ExecUrl(Resources.OpenRemoteHelpWebPageBehaviorUrl);
        args.Handled = true;
      };
    }
  }
}
