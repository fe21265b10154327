/*
 * Declares a COM contract: a dual interface for the window handle, visibility, bounds and core
 * object, and a dispatch-only event interface through which COM clients receive Load.
 */
using System;
using System.Runtime.InteropServices;

namespace Jam.Interop.UI
{
    [Guid("5B04D108-67A9-471C-A12B-C9DFD2B0C5DF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ICOMUserControl
    {

        IntPtr Handle
        {
            get;
        }

        void Hide();
        void Show();
        void SetBounds(int x, int y, int width, int height);

        Jam.Interop.JamUtilsCoreCOMObject JamCoreObject
        {
            get;
        }

    }


    /// <summary>
    /// DispId 1 identifies Load to event sinks, which bind to it late through IDispatch.
    /// </summary>
    [
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
        ComVisible(true),
        Guid("EB90641B-4E5D-4526-A17A-0EF6C73CA7E2")
    ]
    public interface ICOMUserControlEvents
    {
        // Events go here:
        [DispId(1)]
        void Load(object pSender, System.EventArgs pEventArgs);
    }
}
