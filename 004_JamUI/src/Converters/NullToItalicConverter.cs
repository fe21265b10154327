/*
 * Returns the italic FontStyle for a null bound value and the normal style otherwise, in one
 * direction only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace Jam.UI.Converters
{

    [ValueConversion(typeof(object),  typeof(FontStyles))]
    public sealed class NullToItalicConverter : IValueConverter
    {


        #region Methods


        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {

            // FontStyles is a static class that holds FontStyle values, so the target type checked
            // is FontStyle, the type of a FontStyle property.
            if (pTargetType != typeof(FontStyle))
                throw new InvalidOperationException("Converter can only convert to value of type FontStyles.");

            return pValue == null ? FontStyles.Italic : FontStyles.Normal;

        }



        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter cannot convert back.");
        }


        #endregion


    }
}
