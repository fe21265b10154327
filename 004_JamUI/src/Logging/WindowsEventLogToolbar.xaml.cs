/*
 * Code-behind for a toolbar defined in XAML; construction only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jam.UI.Logging
{
    /// <summary>
    /// Interaction logic for WindowsEventLogToolbar.xaml
    /// </summary>
    public partial class WindowsEventLogToolbar : ToolBar
    {
        public WindowsEventLogToolbar()
        {
            InitializeComponent();
        }
    }
}
