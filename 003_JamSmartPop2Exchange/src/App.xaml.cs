using System.Windows;

namespace Jam.SmartPop2Exchange
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The <see cref="App" /> class is not the main entry point of
        /// the program. This simple helper method can be called to make
        /// sure that the required resources are loaded before using this
        /// class in XAML. For the application as a whole resource loading
        /// is anyway connected to the Application.Startup event.
        /// </summary>
        public static void LoadApplicationResources()
        {
            // WPF allows only one Application per AppDomain, so an App is created only when none
            // exists; its constructor loads App.xaml resources.
            if ( Application.Current == null )
                new App();
        }
    }
}
