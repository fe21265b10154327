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
        /// Formats the string with the current culture, as string.Format does.
        /// </summary>
        public static string FormatString(this string pFormat, params object[] pArgs)
        {
            return string.Format(CultureInfo.CurrentCulture, pFormat, pArgs);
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
