using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Jam.Utils;

namespace Jam.Net
{
    /// <summary>
    /// Reads the header of a raw mail (RFC 5322) and decodes its encoded words (RFC 2047).
    /// </summary>
    public static class MailHelpers
    {
        #region Fields

        private static readonly Regex cEncodedWord = new Regex(@"=\?([^?\s]+)\?([BbQq])\?([^?\s]*)\?=");
        private static readonly Regex cFolding = new Regex(@"\r?\n[ \t]+");

        #endregion

        #region Methods

        /// <summary>
        /// Decodes the encoded words of a header value; pUnfold also joins folded lines.
        /// </summary>
        public static string DecodeHeaderValue(string pValue, bool pUnfold = true)
        {
            if (pValue == null)
                return string.Empty;
            if (pUnfold)
                pValue = cFolding.Replace(pValue, " ");
            // White space between two encoded words is not part of the text (RFC 2047, 6.2).
            pValue = Regex.Replace(pValue, @"(=\?[^?\s]+\?[BbQq]\?[^?\s]*\?=)\s+(?==\?[^?\s]+\?[BbQq]\?[^?\s]*\?=)", "$1");
            return cEncodedWord.Replace(pValue, DecodeWord);
        }

        /// <summary>
        /// The values of every header field of that name (without colon), folded lines kept.
        /// </summary>
        public static StringCollectionEx GetHeaderFieldValues(string pHeader, string pFieldName)
        {
            var lValues = new StringCollectionEx();
            var lMatches = Regex.Matches(pHeader ?? string.Empty, @"^" + Regex.Escape(pFieldName) + @":[ \t]*(.*(?:\r?\n[ \t].*)*)",
                RegexOptions.Multiline | RegexOptions.IgnoreCase);
            foreach (Match lMatch in lMatches)
                lValues.Add(lMatch.Groups[1].Value.TrimEnd('\r'));
            return lValues;
        }

        /// <summary>
        /// The header block of the mail, up to its first empty line.
        /// </summary>
        public static string GetMailHeader(string pMail)
        {
            if (pMail == null)
                return string.Empty;
            var lMatch = Regex.Match(pMail, @"\r?\n\r?\n");
            return lMatch.Success ? pMail.Substring(0, lMatch.Index) : pMail;
        }

        private static string DecodeWord(Match pWord)
        {
            try
            {
                var lEncoding = Encoding.GetEncoding(pWord.Groups[1].Value.Split('*')[0]);
                var lText = pWord.Groups[3].Value;
                if (char.ToUpperInvariant(pWord.Groups[2].Value[0]) == 'B')
                    return lEncoding.GetString(Convert.FromBase64String(lText));
                var lBytes = new System.Collections.Generic.List<byte>();
                for (var i = 0; i < lText.Length; i++)
                {
                    if (lText[i] == '=' && i + 2 < lText.Length)
                    {
                        lBytes.Add(byte.Parse(lText.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        i += 2;
                    }
                    else
                        lBytes.Add((byte)(lText[i] == '_' ? ' ' : lText[i]));
                }
                return lEncoding.GetString(lBytes.ToArray());
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
            {
                // An unknown charset or a broken encoding leaves the word as it stands.
                return pWord.Value;
            }
        }

        #endregion
    }
}
