// STAND-IN for Elysium (a WPF theme library), which no package registry serves: its window, used
// as a plain WPF window.
namespace Elysium.Controls
{
    /// <summary>The themed window of Elysium; here a plain WPF window.</summary>
    public class Window : System.Windows.Window
    {
    }
}
