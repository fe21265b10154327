using System;
using System.Windows;
using Jam.ComponentModel;
using Jam.Interop.UI.Wpf;
using Jam.SmartPop2Exchange.Data;
using Jam.UI.Logging;

namespace Jam.SmartPop2Exchange.WPF
{
    /// <summary>
    /// Interaction logic for Sp2eLogviewWPF.xaml
    /// </summary>
    public partial class Sp2eLogviewWPF
    {
        public Sp2eLogviewWPF()
        {
            try
            {
                // XAML load failures are shown in a message box rather than thrown, so
                // construction still succeeds, possibly with an empty control.
                InitializeComponent();
                // The view model reads the log; the grid shows its entries.
                DataContext = new Sp2eLogviewWPFModel();

            }
            catch ( Exception e )
            {
                MessageBox.Show( "Sp2eLogviewWPF --> Constructor: " + e.ToString() );
            }
        }

        public ISp2eLogControl Sp2eLogControl
        {
            // Null unless DataContext implements ISp2eLogControl.
            get { return this.DataContext as ISp2eLogControl; }
        }
    }
}
