/*
 * Maps a bound Boolean, or anything System.Convert can turn into one, to Visible or Collapsed for
 * WPF bindings, in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Jam.UI.Converters
{
    /// <summary>
    /// Converts a researved Boolean to the Visibility system
    /// </summary>
    /// <example><![CDATA[<Controls:BooleanToVisibilityConverter x:key="BooleanToVisibilityConverter" />]]></example>
    [ValueConversion(typeof(Nullable<bool>), typeof(Visibility))]
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {


        #region Properties


        public bool InvertVisibility { get; set; }


        #endregion


        #region Methods


        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {


            // A null source counts as true, so it shows the element. A string such as "False" is
            // parsed, and a number is true when it is non-zero.
            bool lVisible = pValue == null ? true : System.Convert.ToBoolean(pValue, pCulture);

            // With InvertVisibility set, null and true both give Collapsed, and false gives
            // Visible.
            if (InvertVisibility) lVisible = !lVisible;

            return lVisible ?
                Visibility.Visible :
                Visibility.Collapsed;

        }


        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            // Reverse binding is not supported, so a TwoWay binding fails here.
            throw new InvalidOperationException("Converter cannot convert back.");
        }


        #endregion


    }
}
