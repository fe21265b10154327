#region

using System;

#endregion

namespace Jam.ClamAV.Results
{
    /// <summary>
    ///     Returns information in a status changed event
    /// </summary>
    public class ClamAVServiceStatusEventArgs : EventArgs
    {
        /// <summary>
        ///     Initializes a new instance of the ClamAVServiceStatusEventArgs class
        /// </summary>
        /// <param name="pIsRunning">Determines whether the ClamAV service is running or not</param>
        public ClamAVServiceStatusEventArgs(bool pIsRunning)
        {
            // The value is set once at construction, so event handlers cannot change it.
            IsRunning = pIsRunning;
        }

        /// <summary>
        ///     Determines whether the ClamAV service is running or not
        /// </summary>
        public bool IsRunning { get; private set; }
    }
}
