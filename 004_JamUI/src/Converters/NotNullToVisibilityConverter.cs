using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace Jam.UI.Converters
{
    /// <summary>
    /// Converts a the sate if an instance is null to a visiblity
    /// </summary>
    /// <example><![CDATA[<Controls:NotNullToVisibilityConverter x:key="NotNullToVisibilityConverter"  InvertVisibility="false" />]]></example>
    [ValueConversion(typeof(object), typeof(Visibility))]
    public sealed class NotNullToVisibilityConverter : IValueConverter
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


            // Throws for any target type other than Visibility, which also covers a target typed
            // as object.
            if (pTargetType != typeof(Visibility))
                throw new InvalidOperationException("Converter can only convert to value of type Visibility.");

                // Any non-null value counts as present, including an empty string or zero.
                bool lVisible = pValue != null;

                // With InvertVisibility set, null becomes Visible and a present value becomes
                // Collapsed.
                if (InvertVisibility) lVisible = !lVisible;

                return lVisible ?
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
