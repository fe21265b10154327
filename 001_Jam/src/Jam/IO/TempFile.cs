using System;
using System.IO;

namespace Jam.IO
{
    /// <summary>
    /// A unique path in the temp folder, not yet created; the file is deleted on Dispose if asked.
    /// </summary>
    public class TempFile : IDisposable
    {
        #region Fields

        private readonly bool m_DeleteOnDispose;
        private readonly string m_FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tmp");

        #endregion

        #region Constructors

        public TempFile(bool pDeleteOnDispose)
        {
            m_DeleteOnDispose = pDeleteOnDispose;
        }

        #endregion

        #region Properties

        public string FilePath
        {
            get { return m_FilePath; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Deletes the file if it exists and was to be deleted; throws IOException when it is held.
        /// </summary>
        public void Dispose()
        {
            if (m_DeleteOnDispose && File.Exists(m_FilePath))
                File.Delete(m_FilePath);
        }

        #endregion
    }
}
