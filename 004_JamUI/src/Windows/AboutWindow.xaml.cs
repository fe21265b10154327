using System.Windows;

namespace Jam.UI.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : System.Windows.Window
    {
        public AboutWindow()
        {
            // Loads the XAML, which names the root element AboutWindowView.
            InitializeComponent();
        }
    }
}
