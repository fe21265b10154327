/*
 * Turns an enum value into display text by reading the LocalizedDescriptionAttribute on its member
 * through reflection. When there is no usable attribute, it falls back to the member name. It
 * converts in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Jam.ComponentModel;


namespace Jam.UI.Converters
{
    [ValueConversion(typeof(object), typeof(string))]
    public class EnumToDisplayNameConverter : IValueConverter
    {


        #region Methods


        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {

            LocalizedDescriptionAttribute[] attributes;


            // A null value gives an empty string, not null.
            if (pValue == null) return string.Empty;

            // Get FieldInfo
            System.Reflection.FieldInfo fi = pValue.GetType().GetField(pValue.ToString());

            // ToString gives the member name for a single defined value. Combined flags ("Read,
            // Write") and undefined numbers ("5") match no field, so their ToString text is
            // returned.
            if (fi != null)
            {

                // Get DescriptionAttributes
                attributes = (LocalizedDescriptionAttribute[])fi.GetCustomAttributes(typeof(LocalizedDescriptionAttribute), false);

                // Return the first if there was a match, else the member name.
                return attributes.Length > 0 && !String.IsNullOrEmpty(attributes[0].Description) ? attributes[0].Description : pValue.ToString();

            }

            return pValue.ToString();
            
        }



        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter cannot convert back.");
        }


        #endregion


    }
}
