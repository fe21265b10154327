using System;
using System.Collections.Generic;
using System.Linq;

namespace Jam.ExtensionMethods
{
    /// <summary>
    /// Extension methods for building URLs.
    /// </summary>
    public static class UriExtensions
    {
        #region Methods

        /// <summary>
        /// The URL with the query parameters added (names and values escaped).
        /// </summary>
        public static Uri AddParameters(this Uri pUri, IDictionary<string, string> pParameters)
        {
            if (pParameters.Count == 0)
                return pUri;
            var lQuery = string.Join("&", pParameters.Select(pParameter => Uri.EscapeDataString(pParameter.Key) + "=" + Uri.EscapeDataString(pParameter.Value)));
            var lUrl = pUri.ToString();
            return new Uri(lUrl + (lUrl.Contains("?") ? "&" : "?") + lQuery);
        }

        /// <summary>
        /// The URL with a path segment appended, e.g. http://a.example/x + "y" = http://a.example/x/y.
        /// </summary>
        public static Uri AppendSubPath(this Uri pUri, string pSubPath)
        {
            return new Uri(pUri.ToString().TrimEnd('/') + "/" + pSubPath.TrimStart('/'));
        }

        #endregion
    }
}
