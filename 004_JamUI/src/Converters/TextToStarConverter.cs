#region Using Directives

using System;
using System.Linq;
using System.Windows.Data;

#endregion // Using Directives

namespace Jam.UI.Converters
{
    [ValueConversion(typeof(String), typeof(String))]
    public sealed class TextToStarConverter
        : IValueConverter
    {
        #region Methods

        #region IValueConverter Members...

        /// <summary>
        /// Convert a text to stars, leaving only its last character readable
        /// </summary>
        /// <param name="pValue">Value provided by binding system</param>
        /// <param name="pTargetType">The type of the target</param>
        /// <param name="pParameter">The converter parameter</param>
        /// <param name="pCulture">The culture</param>
        /// <returns>The converted value</returns>
        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Non-string values, null and the empty string all come out as an empty string.
            if (pValue is String
                && String.IsNullOrEmpty(pValue.ToString()) == false)
            {
                // All characters but the last become stars. Example: "secret" gives "*****t"; a
                // single character "a" gives "a" with no stars.
                String lStars = new String('*', pValue.ToString().Length - 1);
                // The length check above guarantees at least one character, so Last does not
                // throw.
                Char lHiddenCharacter = pValue.ToString().Last<Char>(); // System.Linq
                return String.Concat(lStars, lHiddenCharacter.ToString());
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Convert back is not possible for this converter, use only in one way mode.
        /// </summary>
        /// <param name="pValue">Value provided by binding system</param>
        /// <param name="pTargetType">The type of the target</param>
        /// <param name="pParameter">The converter parameter</param>
        /// <param name="pCulture">The culture</param>
        /// <returns>Not supported on this object</returns>
        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter cannot convert back.");
        }

        #endregion // IValueConverter Members...

        #endregion // Methods
    }
}
