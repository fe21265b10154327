/*
 * Negates a bool or nullable bool in both binding directions, after checking that the target type
 * is one of those two.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Jam.UI.Converters 
{
    ///<summary>
    /// Converts a bool to its inverse
    ///</summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {


        #region Methods


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            bool? val;


            if (targetType != typeof(bool) && targetType != typeof(bool?))
                throw new InvalidOperationException("The target must be a boolean or nullable boolean");


            // For a plain bool target the value is unboxed directly, so it must be a boxed bool.
            if (targetType == typeof(bool))
                return !(bool)value;


            val = (bool?) value;

            // A null value stays null: null gives null, and true gives false.
            return val == null ? new bool?() : !val.Value;

        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inversion is its own inverse, so converting back reuses Convert.
            return Convert(value, targetType, parameter, culture);
        }


        #endregion


    }
}
