/*
 * Lets the preview toggle between its previous size and three quarters of the maximized
 * primary-screen area. Both the button click and a double-click on the control run the same
 * toggle. m_IsMaximized records which state is current. MaximizeSize must run before RestoreSize
 * so that the saved sizes exist. Each switch swaps the button content for the path resource of the
 * opposite action.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion // Using Directives

namespace Jam.UI.ErrorReporting.Views
{
    /// <summary>
    /// Interaction logic for ScreenshotPreviewView.xaml.
    /// </summary>
    public partial class ScreenshotPreviewView
        : UserControl
    {
        #region Constructors

        public ScreenshotPreviewView()
        {
            InitializeComponent();
        }

        #endregion // Constructors

        #region Methods

        private void MaxRestoreButtonClicked(object pSender, RoutedEventArgs pEvent)
        {
            if(m_IsMaximized)
            {
                RestoreSize();
            }
            else
            {
                MaximizeSize();
            }

            // The flag flips after the resize, so the next click takes the other branch.
            m_IsMaximized = !m_IsMaximized;
        }

        private void MaximizeSize()
        {
            // The rendered sizes are saved rather than Height and Width, which may be unset. After
            // a restore, the control keeps these values as fixed sizes.
            m_OldHeight = ActualHeight;
            m_OldWidth = ActualWidth;

            Height = SystemParameters.MaximizedPrimaryScreenHeight * 0.75;
            Width = SystemParameters.MaximizedPrimaryScreenWidth * 0.75;

            // TryFindResource returns null when the key is not found, which would leave the button
            // without content.
            MaxRestoreButton.Content = TryFindResource(cRestorePathResourceKey);
        }

        private void RestoreSize()
        {
            Height = m_OldHeight;
            Width = m_OldWidth;

            MaxRestoreButton.Content = TryFindResource(cMaximizePathResourceKey);
        }

        private void ScreenshotPreviewView_OnMouseDoubleClick(object pSender, MouseButtonEventArgs pEvent)
        {
            MaxRestoreButtonClicked(pSender, pEvent);
        }

        #endregion // Methods

        #region Fields

        private const String cMaximizePathResourceKey = @"MaximizePath";
        private const String cRestorePathResourceKey = @"RestorePath";

        private Boolean m_IsMaximized;
        private Double m_OldHeight;
        private Double m_OldWidth;

        #endregion // Fields
    }
}
