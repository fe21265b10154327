/*
 * Scales a base font size by a bound zoom factor. For example, a base size of 12 and a zoom of 1.5
 * give 18. Only conversion toward the target is supported.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Data;

#endregion // Using Directives

namespace Jam.UI.Converters
{
    [ValueConversion(typeof(double), typeof(double))]
    public sealed class ZoomToFontSizeConverter
        : IValueConverter
    {
        #region Properties

        public double OriginalFontSize
        {
            get { return m_OriginalFontSize; }
            set { m_OriginalFontSize = value; }
        }

        #endregion // Properties

        #region Fields

        /// <summary>
        /// The default is the system message font size, read when the converter is created. Setting
        /// OriginalFontSize replaces it for every later conversion.
        /// </summary>
        private double m_OriginalFontSize = SystemFonts.MessageFontSize;

        #endregion // Fields

        #region Methods

        #region IValueConverter Members...

        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Only an exact double target is accepted.
            if (pTargetType != typeof(double))
            {
                throw new InvalidOperationException("Converter can only convert to value of type double.");
            }

            // The unboxing cast needs a boxed double, so an int or null throws here. A zoom of
            // zero is allowed and yields a font size of zero.
            double lZoom = (double)pValue;
            if (lZoom < 0)
            {
                throw new ArgumentException("Cannot zoom below zero.");
            }

            return OriginalFontSize*lZoom;
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter cannot convert back.");
        }

        #endregion // IValueConverter Members...

        #endregion // Methods
    }
}
