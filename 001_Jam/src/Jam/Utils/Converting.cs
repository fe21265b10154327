using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace Jam.Utils
{
    /// <summary>
    /// Conversions between text formats.
    /// </summary>
    public static class Converting
    {
        #region Enumerations

        /// <summary>
        /// What TxtToHTML returns.
        /// </summary>
        public enum HTMLReturnType
        {
            /// <summary>The content of the body element only.</summary>
            BodyOnly
        }

        #endregion

        #region Methods

        /// <summary>
        /// The object whose XML (XmlSerializer) the bytes hold; InvalidOperationException when
        /// they hold none of T.
        /// </summary>
        public static T ByteArrayToObject<T>(byte[] pData)
        {
            using (var lStream = new MemoryStream(pData))
                return (T)new XmlSerializer(typeof(T)).Deserialize(lStream);
        }

        /// <summary>
        /// The text as HTML: special characters encoded, line breaks as &lt;br /&gt;.
        /// </summary>
        public static string TxtToHTML(string pText, HTMLReturnType pReturnType)
        {
            var lHtml = WebUtility.HtmlEncode(pText ?? string.Empty);
            return lHtml.Replace("\r\n", "\n").Replace("\n", "<br />" + Environment.NewLine);
        }

        #endregion
    }
}
