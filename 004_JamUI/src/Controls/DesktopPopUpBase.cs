using System.Windows;

namespace Jam.UI.Controls
{
    /// <summary>
    /// Interaction logic for DesktopPopUpBase.xaml
    /// </summary>
    public partial class DesktopPopUpBase : Window
    {
        /// <summary>
        /// No InitializeComponent call, so no XAML content is loaded here.
        /// </summary>
        public DesktopPopUpBase()
        {
        }
    }
}
