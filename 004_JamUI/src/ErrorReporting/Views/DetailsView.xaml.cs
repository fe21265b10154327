/*
 * Code-behind for a user control that only loads its XAML-defined content and sets no data of its
 * own.
 */
#region Using Directives

using System.Windows.Controls;

#endregion // Using Directives

namespace Jam.UI.ErrorReporting.Views
{
    /// <summary>
    /// Interaction logic for DetailsView.xaml.
    /// </summary>
    public partial class DetailsView
        : UserControl
    {
        #region Constructors

        public DetailsView()
        {
            InitializeComponent();
        }

        #endregion // Constructors
    }
}
