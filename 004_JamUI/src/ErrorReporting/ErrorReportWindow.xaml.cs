/*
 * Code-behind for the error report window. The constructor that takes a view model sets it as the
 * DataContext, so the XAML bindings resolve against it. The parameterless constructor only loads
 * the XAML.
 */
#region Using Directives

using Elysium.Controls;
using Jam.ErrorReporting;

#endregion // Using Directives

namespace Jam.UI.ErrorReporting
{
    /// <summary>
    /// Interaction logic for ErrorReportWindow.xaml.
    /// </summary>
    public partial class ErrorReportWindow
        : Window
    {
        public ErrorReportWindow()
        {
            InitializeComponent();
        }

        public ErrorReportWindow(ErrorReportViewModel pViewModel)
        {
            InitializeComponent();

            DataContext = pViewModel;
        }
    }
}
