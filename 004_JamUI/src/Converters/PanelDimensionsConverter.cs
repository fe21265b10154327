using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;


namespace Jam.UI.Converters
{

    /// <summary>
    /// Converts a double[] and sums the values converting it to a negative.
    /// </summary>
    [ValueConversion(typeof(double[]), typeof(Double))]
    public sealed class PanelDimensionsConverter : IMultiValueConverter
    {


        #region Methods


        public object Convert(object[] pValues, Type pTargetType, object pParameter, CultureInfo pCulture)
        {

            double? lResult = 0;

            foreach (object lItem in pValues)
            {

                double lValue;

                // Items are parsed as number text in the current culture, as ToString writes them,
                // so "12.5" counts; items that are no number are skipped, while a null item throws
                // on ToString.
                bool lMatch = double.TryParse(lItem.ToString(), out lValue);

                if (!lMatch) continue;

                // lResult starts at 0 and never becomes null, so every parsed value is added.
                lResult = (lResult.HasValue) ? lResult + lValue : null;

            }

            // The total is negated, for example inputs 100, "x" and 50 give -150.
            lResult = lResult != null ? lResult * -1 : 0;

            return lResult;

        }




        public object[] ConvertBack(object pValue, Type[] pTargetTypes, object pParameter, CultureInfo pCulture)
        {
            throw new InvalidOperationException("Converter can only convert from double[] to a negative value of the double values and sum then");
        }



        #endregion


    }
}
