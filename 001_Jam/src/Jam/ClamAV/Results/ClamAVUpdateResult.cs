/*
 * Carries the outcome of a signature database update and is exposed to COM under a fixed GUID.
 * Every public constructor chains into the private one. A success result therefore gets an empty
 * message, and an error result gets a count of zero.
 */
#region

using System.Runtime.InteropServices;
using Jam.ExtensionMethods;

#endregion

namespace Jam.ClamAV.Results
{
    [ComVisible(true)]
    [Guid("227D0E29-6395-49C8-AA34-3520E145E3AA")]
    public class ClamAVUpdateResult : IClamAVUpdateResult
    {
        #region Constructors

        public ClamAVUpdateResult() : this(0, string.Empty)
        {
        }

        public ClamAVUpdateResult(int pNewSignatureCount) : this(pNewSignatureCount, string.Empty)
        {
        }

        public ClamAVUpdateResult(string pErrorMsg) : this(0, pErrorMsg)
        {
        }

        private ClamAVUpdateResult(int pNewSignatureCount, string pErrorMsg)
        {
            ErrorMsg = pErrorMsg;
            NewSignatureCount = pNewSignatureCount;
        }

        #endregion

        #region Properties

        public int NewSignatureCount { get; private set; }

        /// <summary>
        /// Computed from ErrorMsg on every read, so it always matches the stored message.
        /// </summary>
        public bool HasError
        {
            get { return ErrorMsg.IsNotNullOrEmpty(); }
        }

        public string ErrorMsg { get; private set; }

        #endregion
    }
}
