#region Using Directives

using System;
using System.Windows.Data;

#endregion // Using Directives

namespace Jam.UI.Converters
{
    /// <summary>
    /// Converter that converts between <see cref="DateTime"/> and <see cref="TimeSpan"/> (only time component) objects.
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(DateTime))]
    public class TimeSpanToDateTimeConverter
        : IValueConverter
    {
        #region Methods

        #region IValueConverter Members...

        /// <summary>
        /// Converts an object from <see cref="TimeSpan"/> to <see cref="DateTime"/>
        /// </summary>
        /// <param name="pValue">TimeSpan to convert</param>
        /// <param name="pTargetType">Target type of conversion (should be DateTime)</param>
        /// <param name="pParameter">[optional] conversion parameter</param>
        /// <param name="pCulture">Current culture</param>
        /// <returns>DateTime</returns>
        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // The time span is added to the earliest DateTime, so only the time of day is
            // meaningful. A negative span throws because the result would fall before
            // DateTime.MinValue; a span of a day or more also advances the date.
            return DateTime.MinValue + (TimeSpan)pValue;
        }

        /// <summary>
        /// Converts an object from <see cref="DateTime"/> to <see cref="TimeSpan"/>
        /// </summary>
        /// <param name="pValue">DateTime to convert</param>
        /// <param name="pTargetType">Target type of conversion (should be TimeSpan)</param>
        /// <param name="pParameter">[optional] conversion parameter</param>
        /// <param name="pCulture">Current culture</param>
        /// <returns>TimeSpan</returns>
        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Only the time of day survives; the date part is dropped, so a span of 26 hours shown
            // as 1 day 2 hours comes back as 2 hours.
            return ((DateTime)pValue).TimeOfDay;
        }

        #endregion // IValueConverter Members...

        #endregion // Methods
    }
}
