/*
 * Provides a COM-visible WinForms user control base that can host a WPF element, and a WPF user
 * control base that resets the C runtime floating-point state when it is created. With the WPF
 * option on, the constructor hooks Load and InitializeComponent adds a docked ElementHost. On
 * Load, the subclass's WpfControl becomes the host's child and the loaded flag is set. After that,
 * OnResize wraps each resize in Suspend and Resume so that redraw is off during layout. COM
 * clients reach the control through ICOMUserControl and receive Load through
 * ICOMUserControlEvents.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Jam.Interop.UI
{
    /// <summary>
    /// Exposed to COM with a fixed class GUID, with ICOMUserControl as the default interface and
    /// ICOMUserControlEvents as the source interface, so the inherited Load event is raised to COM
    /// sinks by name.
    /// </summary>
    [
      Guid("AF377F3E-0E64-4721-9594-6775079695EB"),
      ComVisible(true),
      ComSourceInterfaces(typeof(ICOMUserControlEvents)),
      ComDefaultInterface(typeof(ICOMUserControl))
    ]
    public class COMUserControlBase
      : System.Windows.Forms.UserControl,
        ICOMUserControl
    {
#region Constants ……………………………

        /// <summary>
        /// Win32 message that turns a window's redrawing off when wParam is zero and on when it is
        /// nonzero; Suspend and Resume send it.
        /// </summary>
        private const int WM_SETREDRAW = 0xB;

#endregion
#region Variables …………………………

        private IContainer components;  // Required by WinForms designers ?

        /// <summary>
        /// Created only when the WPF option is on and null otherwise; the Load handler and the
        /// OnResize paths that touch it are guarded by the same flag.
        /// </summary>
        private ElementHost m_WpfElementHost;

        /// <summary>
        /// Becomes true only after Load has placed WpfControl in the host; until then OnResize
        /// sends no redraw messages.
        /// </summary>
        private bool m_WpfControlLoaded;
        private bool m_UseWpfComponent;

        /// <summary>
        /// Set once the WPF language metadata has been overridden in this process.
        /// </summary>
        private static bool m_LanguageOverridden;

#endregion
#region Properties ………………………………

        public Jam.Interop.JamUtilsCoreCOMObject JamCoreObject
        {
            // Forwards to the static Instance member of JamUtilsCoreCOMObject instead of keeping a
            // reference of its own.
            get { return Jam.Interop.JamUtilsCoreCOMObject.Instance; }
        }

        #region WpfControl

        /// <summary>
        /// Returns null here, so a WPF-hosting subclass overrides it to supply the element that the
        /// Load handler puts into the ElementHost.
        /// </summary>
        public virtual System.Windows.UIElement WpfControl
        {
            get { return null; }
        }

        #endregion
        #region BackColor

        /// <summary>
        /// Assignments are ignored and reads always return Transparent, so callers cannot give the
        /// control an opaque background.
        /// </summary>
        public override Color BackColor
        {
            set
            {

            }
            get
            {
                return System.Drawing.Color.Transparent;
            }
        }

        #endregion

#endregion
#region Constructor ………………………………

        public COMUserControlBase(
            bool pUseWpfComponent)
        {

            // Stored before InitializeComponent runs, because that method, CreateParams and
            // OnResize all read it to choose the WPF path.
            m_UseWpfComponent = pUseWpfComponent;
            if (m_UseWpfComponent == true)
            {
                Load += new System.EventHandler(COMUserControlBase_Load);
            }
 
             InitializeComponent();
        }

        /// <summary>
        /// Parameterless constructor, as COM activation needs, which builds a plain control without
        /// the WPF host.
        /// </summary>
        public COMUserControlBase()
          : this(false)
        {
        }

#endregion
#region Events ……………………………………

        protected void COMUserControlBase_Load(object pSender, System.EventArgs pE)
        {
            // OverrideMetadata throws if called twice for the same type, so only the first
            // control instance loading in the process makes this call.
            if (!m_LanguageOverridden)
            {
                m_LanguageOverridden = true;
                // Replaces the default Language of every FrameworkElement, which WPF otherwise
                // sets to en-US, with the current culture's tag (for example de-DE), so that WPF
                // formatting follows the process culture.
                System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(
                            typeof(System.Windows.FrameworkElement),
                            new System.Windows.FrameworkPropertyMetadata(
                                System.Windows.Markup.XmlLanguage.
                                GetLanguage(
                                    System.Globalization.CultureInfo.
                                      CurrentCulture.IetfLanguageTag)));
            }

            // Move the user control to the element-host child
            m_WpfElementHost.Child = this.WpfControl;

            // Set after the child is assigned, so redraw messages are first sent on a resize only
            // once there is hosted content to repaint.
            m_WpfControlLoaded = true;
        }

#endregion
#region Initialize Component ………………………

        /// <summary>
        /// Hook for subclasses that runs inside SuspendLayout and before the ElementHost is added,
        /// so controls created here come earlier in the Controls collection.
        /// </summary>
        protected virtual void InitializeCustomComponents()
        {
        }

        /// <summary>
        /// Called from the constructor. Layout stays suspended while the hook components and the
        /// host are added, and ResumeLayout(false) skips an immediate layout pass.
        /// </summary>
        protected void InitializeComponent()
        {
            SuspendLayout();

            // Create pre-child (hook) components
            InitializeCustomComponents();

            if (m_UseWpfComponent == true)
            {
                m_WpfElementHost = new ElementHost()
                {
                    Parent = this,
                    Dock = System.Windows.Forms.DockStyle.Fill
                };

                Controls.Add(m_WpfElementHost);
            }

            Dock = DockStyle.Fill;

            ResumeLayout(false);
        }

#endregion
#region Protected Methods …………………………

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            [
              System.Security.Permissions.SecurityPermission(
                System.Security.Permissions.SecurityAction.LinkDemand,
                Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)
            ]
            get
            {
                CreateParams retval;
                // With the WPF host, the default parameters are used unchanged; otherwise one
                // extended window style bit is set on them.
                if (m_UseWpfComponent == true)
                {
                    retval = base.CreateParams;
                }
                else
                {
                    retval = base.CreateParams;
                    retval.ExStyle |= 0x02000000;
                }
                return retval;
            }
        }

        /// <summary>
        /// Redraw is switched off for the base resize and back on afterwards, but only in WPF mode
        /// after Load, so the control is repainted once rather than at each intermediate layout
        /// step.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            if (m_UseWpfComponent == true)
            {
                if (m_WpfControlLoaded == true)
                {
                    Suspend(this);
                }
            }

            base.OnResize(e);

            if (m_UseWpfComponent == true)
            {
                if (m_WpfControlLoaded == true)
                {
                    Resume(this);
                }
            }
        }

        public static void Suspend(System.Windows.Forms.Control control)
        {
            // A zero wParam means redraw off; the message goes straight to the default window
            // procedure of the window wrapping the handle, bypassing the control's own WndProc.
            Message msgSuspendUpdate = Message.Create(control.Handle, WM_SETREDRAW, System.IntPtr.Zero, System.IntPtr.Zero);

            NativeWindow window = NativeWindow.FromHandle(control.Handle);
            window.DefWndProc(ref msgSuspendUpdate);
        }

        public static void Resume(System.Windows.Forms.Control control)
        {
            // Hiding before redraw is re-enabled, then invalidating and showing, makes the whole
            // control repaint once with its new layout.
            control.Visible = false;

            // Create a C "true" boolean as an IntPtr
            System.IntPtr wparam = new System.IntPtr(value: 1);
            Message msgResumeUpdate = Message.Create(control.Handle, WM_SETREDRAW, wparam, System.IntPtr.Zero);

            NativeWindow window = NativeWindow.FromHandle(control.Handle);
            window.DefWndProc(ref msgResumeUpdate);

            control.Invalidate();
            control.Visible = true;
        }

        /// <summary>
        /// Disposes the container only on explicit disposal and only when it exists, then lets the
        /// base class release the window and child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

#endregion

#region ICOMUserControl Members

        /// <summary>
        /// These explicit implementations forward COM calls to the inherited Control methods of the
        /// same names.
        /// </summary>
        void ICOMUserControl.Hide()
        {
            this.Hide();
        }

        void ICOMUserControl.Show()
        {
            this.Show();
        }

        void ICOMUserControl.SetBounds(int x, int y, int width, int height)
        {
            this.SetBounds(x, y, width, height);
        }

#endregion ICOMUserControl Members
    }

    #region Wpf User Control

    namespace Wpf
    {
        public class UserControl : System.Windows.Controls.UserControl
        {
            /// <summary>
            /// C runtime DLL names tried in array order; the first one that LoadLibrary can load is
            /// used.
            /// </summary>
            private static readonly string[] m_DllNames = {
                        "msvcr120_clr0400.dll", "msvcr150.dll", "msvcr140.dll",
                        "msvcr130.dll", "msvcr120.dll", "msvcr110.dll", "msvcr100.dll", "msvcr90.dll",
                        "msvcr80.dll", "msvcr72.dll", "msvcr71.dll", "msvcr70.dll" };

            /// <summary>
            /// Matches the cdecl signature of _fpreset; the returned value is never read.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate int FpReset();
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
            private static extern IntPtr LoadLibrary(string libname);
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            private static extern bool FreeLibrary(IntPtr hModule);
            [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
            private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

            public IntPtr Handle { set;get; }

            public UserControl()
            {
                // Runs for each instance, not once per process, so every new control resets the
                // floating-point state.
                FixArithmeticException();
            }

            #region DLL Exception Handling

            /// <summary>
            /// Get around the error: "At present the application is not configured to handle floating point exception.
            /// You need to run _fpreset() function before you invoke a (bad) function."
            /// </summary>
            private static void FixArithmeticException()
            {
                try
                {
                    IntPtr hMsVcrDll = FindMsVcrDll();
                    try
                    {
                        // If the export is missing, GetProcAddress returns zero and building the
                        // delegate throws, which the outer catch handles.
                        IntPtr fpReset = GetProcAddress(hMsVcrDll, "_fpreset");
                        (Marshal.GetDelegateForFunctionPointer(fpReset, typeof(FpReset)) as FpReset)();
                    }
                    finally
                    {
                        // Releases the reference LoadLibrary took in FindMsVcrDll.
                        if (hMsVcrDll != IntPtr.Zero)
                        {
                            FreeLibrary(hMsVcrDll);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including no runtime DLL being found, is logged rather than
                    // rethrown, so the control is still constructed.
                    string msg = "Required dll function invocation failed: " + ex;


                    using (var log = new System.Diagnostics.EventLog("Application"))
                    {
                        log.Source = "Application";
                        // Written as an Error entry with event ID 101 and category 1.
                        log.WriteEntry(msg, System.Diagnostics.EventLogEntryType.Error, 101, 1);
                    }
                }
            }

            private static IntPtr FindMsVcrDll()
            {
                IntPtr retval = default(IntPtr);
                IntPtr handle;
                foreach (string dllName in m_DllNames)
                {
                    // LoadLibrary adds a reference to the module, which FixArithmeticException
                    // releases with FreeLibrary after calling _fpreset.
                    handle = LoadLibrary(dllName);
                    if (handle != IntPtr.Zero)
                    {
                        retval = handle;
                        break;
                    }
                }
                if (retval == IntPtr.Zero)
                {
                    // Thrown when no listed name loads; FixArithmeticException catches it and logs
                    // it.
                    throw new System.IO.FileNotFoundException("msvcrXXX.dll");
                }
                return retval;
            }
            #endregion
        }
    }

    #endregion
}
