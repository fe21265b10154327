/*
 * Turns a bound double into a Thickness that has only a negative right margin, pulling the
 * element's right edge outward by that amount. For example, 200.0 becomes (0, 0, -200, 0). Only
 * the forward direction exists, and ConvertBack always throws.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Data;
using Jam.ExtensionMethods;

#endregion // Using Directives

namespace Jam.UI.Converters
{
    /// <summary>
    /// While binding to a width value, this will service negative offsets.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public sealed class PanelMarginConverter
        : IValueConverter
    {
        #region Methods

        #region IValueConverter Members...

        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // A boxed int, a string or null fails this test and throws, even when it holds a
            // number.
            if (pValue is Double)
            {
                double lResult = (double)pValue;

                return new Thickness(0.0D, 0.0D, lResult * -1.0D, 0.0D);
            }
            else
            {
                throw new InvalidOperationException("Only double value can convert");
            }
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter can only convert from double to double");
        }

        #endregion // IValueConverter Members...

        #endregion // Methods
    }
}
