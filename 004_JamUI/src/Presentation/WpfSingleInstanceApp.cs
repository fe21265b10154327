using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace Jam.UI.Presentation {

   /// <summary>
   /// Allows only one running copy of an application per entry assembly.
   /// </summary>
   public class WpfSingleInstanceApp:Application
   {
      #region Constants


		private const int SW_RESTORE = 9;


		#endregion

      #region Readonly fields


		/// <summary>
		/// The mutex is created owned, under a name for the current session built from the entry
		/// assembly's full name. m_AppExclusive is true only for the process that got ownership.
		/// </summary>
		private static readonly Mutex m_SingleInstanceMutex=new Mutex(true, "Local\\" + Path.GetFileName(Assembly.GetEntryAssembly().FullName), out m_AppExclusive);

      #endregion

      #region Statics


      private static Boolean m_AppExclusive; 

      #endregion


      #region Imports


      [DllImport("user32.dll")]
      private static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

      [DllImport("User32.dll")]
      private static extern bool SetForegroundWindow(IntPtr handle);

      [DllImport("User32.dll")]
      private static extern bool IsIconic(IntPtr handle);

		#endregion


		#region Class methods



		protected override void OnStartup(StartupEventArgs e) {
         base.OnStartup(e);

			// The first instance starts normally; only later instances run the code below.
			if (m_AppExclusive)
				return;

			Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
			// Looks only at processes with the same name that already have a main window.
			foreach (Process p in (from proc in processes where proc.MainWindowHandle != IntPtr.Zero select proc)) {
				IntPtr handle = p.MainWindowHandle;
				if (IsIconic(handle))
					ShowWindow(handle, SW_RESTORE);

				SetForegroundWindow(handle);
				// Exits after activating the first matching window, so at most one window is
				// brought forward.
				Environment.Exit(0);
			}
			// Without a window to activate yet, the later instance exits all the same.
			Environment.Exit(0);
		}



		#endregion
   }

}
