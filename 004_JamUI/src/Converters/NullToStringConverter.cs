using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace Jam.UI.Converters
{
    /// <summary>
    /// Converts the reference type to it's null/not null state and 
    /// returns a user specified string if the reference is null or the value itself otherwise.
    /// use - <Converter:NullToStringConverter x:Key="NullToEmptyConverter" StringValue="name" />
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public sealed class NullToStringConverter : IValueConverter
    {



        /// <summary>
        /// Starts empty, so with no StringValue set a null value displays as an empty string.
        /// </summary>
        private string m_String = string.Empty;



        public string StringValue
        {
            get
            {
                return m_String;
            }
            set
            {
                m_String = value;
            }
        }


        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
 
            // Non-null values are returned as they are, not turned into strings, so the target
            // receives the original object.
            return pValue == null ? StringValue : pValue; ;
        }


        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter cannot convert back.");
        }



    }
}
