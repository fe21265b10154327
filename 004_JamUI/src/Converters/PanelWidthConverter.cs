using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace Jam.UI.Converters
{

    [ValueConversion(typeof(double), typeof(double))]
    public sealed class PanelWidthConverter : IValueConverter
    {

        #region Methods

        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            // Unboxing requires an actual boxed double, as the declared ValueConversion says.
            var lValue = (double)pValue;
            var lResult = lValue * -1;

            // Returns a boxed double, for example 120 gives -120.
            return lResult;
        }



        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter can only convert from double to a negative value of the double value");
        }



        #endregion

    }
}
