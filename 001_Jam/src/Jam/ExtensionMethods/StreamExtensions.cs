using System.IO;

namespace Jam.ExtensionMethods
{
    /// <summary>
    /// Extension methods for streams.
    /// </summary>
    public static class StreamExtensions
    {
        #region Methods

        /// <summary>
        /// Copies the stream from its current position to its end; the target stays open.
        /// </summary>
        public static void CopyToStream(this Stream pSource, Stream pTarget)
        {
            pSource.CopyTo(pTarget);
        }

        #endregion
    }
}
