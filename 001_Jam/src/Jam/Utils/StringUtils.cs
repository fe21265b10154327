namespace Jam.Utils
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringUtils
    {
        #region Fields

        /// <summary>
        /// The characters that separate lines without being seen.
        /// </summary>
        public static readonly char[] InvisibleSeparatorChars = { '\r', '\n' };

        #endregion

        #region Methods

        /// <summary>
        /// Replaces each run of the given characters by the replacement, so a CRLF pair becomes
        /// one replacement.
        /// </summary>
        public static string Replace(string pText, char[] pChars, string pReplacement)
        {
            if (pText == null)
                return null;
            return string.Join(pReplacement, pText.Split(pChars, System.StringSplitOptions.RemoveEmptyEntries));
        }

        #endregion
    }
}
