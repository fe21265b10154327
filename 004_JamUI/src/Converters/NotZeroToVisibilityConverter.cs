using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace Jam.UI.Converters
{
    /// <summary>
    /// Converts a positive integer to a visible state and anything else to a collapsed one
    /// </summary>
    [ValueConversion(typeof(int), typeof(Visibility))]
    public sealed class NotZeroToVisibilityConverter : IValueConverter
    {


        #region Properties


        /// <summary>
        /// Gets or sets a value indicating whether to invert the visibility result.
        /// Default is false.
        /// </summary>
        public bool InvertVisibility { get; set; }


        #endregion


        #region Methods


        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {

            var notZero = false;

            if (pTargetType != typeof(Visibility))
                throw new InvalidOperationException("Converter can only convert to value of type Visibility.");


            // Only a boxed int is read; double, long, string or null count as 0, so they are
            // hidden unless inverted.
            var valueAsInt = pValue is int ?
                    (int)pValue :
                    0;

            // Negative values are treated like zero, for example -3 gives Collapsed.
            notZero = valueAsInt > 0;
            
            // Inverting makes zero, negatives and non-int values Visible.
            if (InvertVisibility)
                notZero = !notZero;

            return notZero ?
                    Visibility.Visible :
                    Visibility.Collapsed;

        }


        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter cannot convert back.");
        }


        #endregion


    }
}
