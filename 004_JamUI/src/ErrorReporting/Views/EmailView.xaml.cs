/*
 * Code-behind for a user control whose constructor only loads the XAML content and sets no data
 * itself.
 */
#region Using Directives

using System.Windows.Controls;

#endregion // Using Directives

namespace Jam.UI.ErrorReporting.Views
{
    /// <summary>
    /// Interaction logic for EmailView.xaml.
    /// </summary>
    public partial class EmailView
        : UserControl
    {
        #region Constructors

        public EmailView()
        {
            InitializeComponent();
        }

        #endregion // Constructors
    }
}
