using System;
using System.Runtime.InteropServices;

namespace Jam.Interop
{
    /// <summary>
    /// The entry types of the Windows event log for COM clients, with the same values as
    /// System.Diagnostics.EventLogEntryType.
    /// </summary>
    [ComVisible(true), Guid("5B8D2F16-3A4C-4E7B-9D1F-6C2A8E0B4D35")]
    public enum EventLogEntryTypeCOM
    {
        Error = 1,
        Warning = 2,
        Information = 4,
        SuccessAudit = 8,
        FailureAudit = 16
    }

    /// <summary>
    /// Converts between the COM enumerations and the framework's.
    /// </summary>
    public static class COMConverter
    {
        /// <summary>
        /// The member of TTarget with the same value.
        /// </summary>
        public static TTarget EnumConvert<TTarget>(Enum pValue) where TTarget : struct
        {
            return (TTarget)Enum.ToObject(typeof(TTarget), Convert.ToInt64(pValue));
        }
    }

    /// <summary>
    /// The core's identity for COM hosts (JamUtilsCore.CoreObject).
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("9F1C3E5A-7B2D-4A68-8E0C-2D4B6F8A1C57")]
    public class JamUtilsCoreCOMObject
    {
        private static readonly JamUtilsCoreCOMObject cInstance = new JamUtilsCoreCOMObject();

        /// <summary>
        /// The object of this process.
        /// </summary>
        public static JamUtilsCoreCOMObject Instance
        {
            get { return cInstance; }
        }

        public string Product
        {
            get { return JamUtilsCore.CoreObject.Product; }
        }

        public string Version
        {
            get { return JamUtilsCore.CoreObject.Version.ToString(); }
        }
    }
}
