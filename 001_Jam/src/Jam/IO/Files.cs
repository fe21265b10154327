using System.Diagnostics;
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
        /// Opens the target with the program the system has for it.
        /// </summary>
        /// <exception cref="System.ComponentModel.Win32Exception">no program opens it</exception>
        public static void Exec(string pTarget)
        {
            Process.Start(new ProcessStartInfo(pTarget) { UseShellExecute = true });
        }

        /// <summary>
        /// Runs the verb (e.g. "open") on the target through the shell.
        /// </summary>
        /// <param name="pVerb">the shell verb</param>
        /// <param name="pTarget">a file, program or URL</param>
        /// <param name="pUseShellExecute">whether the shell starts it (needed for verbs and URLs)</param>
        /// <exception cref="System.ComponentModel.Win32Exception">no program opens it</exception>
        public static void Exec(string pVerb, string pTarget, bool pUseShellExecute)
        {
            Process.Start(new ProcessStartInfo(pTarget) { Verb = pVerb, UseShellExecute = pUseShellExecute });
        }

        /// <summary>
        /// Opens the URL in the default browser.
        /// </summary>
        public static void ExecUrl(string pUrl)
        {
            Exec("open", pUrl, true);
        }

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
