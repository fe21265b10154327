using System.IO;
using System.Text;

namespace Jam.IO
{
    /// <summary>
    /// Reading and writing whole text files.
    /// </summary>
    public static class Files
    {
        #region Methods

        /// <summary>
        /// Returns the text of the file, or null when the file does not exist.
        /// </summary>
        public static string ReadFromTxtFile(string pFilePath)
        {
            if (!File.Exists(pFilePath))
                return null;
            return File.ReadAllText(pFilePath, Encoding.Default);
        }

        /// <summary>
        /// Writes the text to the file: an existing file is kept unless pOverwrite is set, and
        /// pAppend adds the text at its end instead of rewriting it.
        /// </summary>
        /// <returns>false when the file exists and may not be overwritten</returns>
        public static bool SaveToTxtFile(string pContent, string pFilePath, bool pOverwrite, bool pAppend, Encoding pEncoding)
        {
            if (File.Exists(pFilePath) && !pOverwrite && !pAppend)
                return false;
            if (pAppend)
                File.AppendAllText(pFilePath, pContent, pEncoding);
            else
                File.WriteAllText(pFilePath, pContent, pEncoding);
            return true;
        }

        #endregion
    }
}
