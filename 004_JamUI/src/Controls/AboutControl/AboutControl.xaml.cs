/*
 * User control for the about panel: its constructor builds the XAML-defined content and gives it a
 * new AboutControlViewModel as data context.
 */
using System.Windows.Controls;

namespace Jam.UI.Controls.AboutControl
{
    enum AboutLinkTypes
    {
        Home,
        ProductPage,

        Ordering,

        CustomerArea,
        Support,
        Mail
    }

    /// <summary>
    /// Interaction logic for AboutControl.xaml
    /// </summary>
    public partial class AboutControl : UserControl
    {
        public AboutControl()
        {
            InitializeComponent();
            DataContext = new AboutControlViewModel();
        }
    }
}
