using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Jam.ExtensionMethods
{
    /// <summary>
    /// Extension methods for strings and for reading streams as text.
    /// </summary>
    public static class StringExtensions
    {
        #region Methods

        /// <summary>
        /// Whether the string holds the value, compared as pComparison says.
        /// </summary>
        public static bool Contains(this string pText, string pValue, StringComparison pComparison)
        {
            return pText.IndexOf(pValue, pComparison) >= 0;
        }

        /// <summary>
        /// Formats the string with the current culture, as string.Format does.
        /// </summary>
        public static string FormatString(this string pFormat, params object[] pArgs)
        {
            return string.Format(CultureInfo.CurrentCulture, pFormat, pArgs);
        }

        /// <summary>
        /// Formats the string with the invariant culture.
        /// </summary>
        public static string FormatStringInv(this string pFormat, params object[] pArgs)
        {
            return string.Format(CultureInfo.InvariantCulture, pFormat, pArgs);
        }

        public static bool IsNotNullOrEmpty(this string pText)
        {
            return !string.IsNullOrEmpty(pText);
        }

        public static bool IsNullOrEmpty(this string pText)
        {
            return string.IsNullOrEmpty(pText);
        }

        /// <summary>
        /// The text on one line: each line break (CRLF, LF or CR) becomes the separator.
        /// </summary>
        public static string ToOneLine(this string pText, string pSeparator)
        {
            return pText.Replace("\r\n", pSeparator).Replace("\n", pSeparator).Replace("\r", pSeparator);
        }

        /// <summary>
        /// Writes the text to the file (Jam.IO.Files.SaveToTxtFile) in the system's encoding.
        /// </summary>
        public static bool SaveToTxtFile(this string pContent, string pFilePath, bool pOverwrite, bool pAppend)
        {
            return Jam.IO.Files.SaveToTxtFile(pContent, pFilePath, pOverwrite, pAppend, Encoding.Default);
        }

        /// <summary>
        /// Reads the whole stream from its current position as UTF-8 text.
        /// </summary>
        public static StringBuilder ToStringBuilder(this Stream pStream)
        {
            var lReader = new StreamReader(pStream, Encoding.UTF8);
            return new StringBuilder(lReader.ReadToEnd());
        }

        #endregion
    }
}
