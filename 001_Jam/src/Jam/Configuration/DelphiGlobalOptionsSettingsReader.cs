using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Jam.Configuration
{
    /// <summary>
    /// Reads the global options file that a Delphi program (the spamd service) writes: INI-style
    /// "Name=Value" lines, with [section] and ";" comment lines skipped.
    /// </summary>
    public static class DelphiGlobalOptionsSettingsReader
    {
        #region Methods

        /// <summary>
        /// Creates a T and sets each of its public settable properties (not [XmlIgnore]) whose name
        /// the file holds. A missing file gives the defaults of T.
        /// </summary>
        public static T ReadGlobalOptions<T>(string pFileName) where T : new()
        {
            var lOptions = new T();
            if (!File.Exists(pFileName))
                return lOptions;
            foreach (var lLine in File.ReadAllLines(pFileName))
            {
                var lSeparator = lLine.IndexOf('=');
                if (lSeparator <= 0 || lLine.TrimStart().StartsWith(";", StringComparison.Ordinal))
                    continue;
                var lProperty = typeof(T).GetProperty(lLine.Substring(0, lSeparator).Trim(),
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (lProperty == null || !lProperty.CanWrite || lProperty.IsDefined(typeof(XmlIgnoreAttribute), true))
                    continue;
                lProperty.SetValue(lOptions, ConvertValue(lLine.Substring(lSeparator + 1).Trim(), lProperty.PropertyType), null);
            }
            return lOptions;
        }

        private static object ConvertValue(string pValue, Type pType)
        {
            if (pType == typeof(bool))
                return pValue == "1" || pValue == "-1" || pValue.Equals("True", StringComparison.OrdinalIgnoreCase);
            return Convert.ChangeType(pValue, pType, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
