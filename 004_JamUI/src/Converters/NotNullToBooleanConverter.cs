using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace Jam.UI.Converters
{
    /// <summary>
    /// Converts a the sate if an instance is null to a bool
    /// </summary>
    /// <example><![CDATA[<Controls:NotNullToBooleanConverter x:key="NotNullToBooleanConverter" InvertSets="true,false" />]]></example>
    [ValueConversion(typeof(object), typeof(bool))]
    public sealed class NotNullToBooleanConverter : IValueConverter
    {


        #region Properties


        /// <summary>
        /// Gets or sets a value indicating whether to invert the conversion.
        /// </summary>
        public bool InvertConversion { get; set; }


        #endregion


        #region Methods


        /// <summary>
        /// Does not check the target type; with InvertConversion false, non-null gives true and
        /// null gives false.
        /// </summary>
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
 
            // Check if it is null
            bool lNotNull = pValue != null;

            // Return the status of the instance as a bool
            return lNotNull
                    ? !InvertConversion
                    : InvertConversion;

        }


        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter cannot convert back.");
        }


        #endregion


    }
}
