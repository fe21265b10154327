/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
#region Using Directives

using System.Windows.Controls;

#endregion // Using Directives

namespace Jam.UI.ErrorReporting.Views
{
    /// <summary>
    /// Interaction logic for SummaryView.xaml.
    /// </summary>
    public partial class SummaryView
        : UserControl
    {
        public SummaryView()
        {
            InitializeComponent();
        }
    }
}
