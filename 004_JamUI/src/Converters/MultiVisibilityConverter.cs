/*
 * Folds several Visibility values from a multi-binding into one. The result is Visible when all
 * values are Visible, or when any one is if OnlyOneNeedsToBeVisible is set. Otherwise it is
 * Hidden, which keeps the element's layout space, unlike Collapsed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;


namespace Jam.UI.Converters
{
    /// <summary>
    /// combines multiple values into a single visibility value
    /// returns visible when all values are visible, or when any value is visible if OnlyOneNeedsToBeVisible is set
    /// </summary>
    [ValueConversion(typeof(object), typeof(Visibility))]
    public sealed class MultiVisibilityConverter : IMultiValueConverter
    {


        #region Properties


        public bool OnlyOneNeedsToBeVisible { get; set; }


        #endregion


        #region Methods


        public object Convert(object[] pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {


            // A null array returns null, not a Visibility.
            if (pValue == null)
                return null;


            if (pTargetType != typeof(Visibility))
                throw new InvalidOperationException("Converter can only convert to value of type Visibility.");


            // Values of other types are filtered out before testing. For example, {Visible,
            // Collapsed, "x"} gives Visible in this mode and Hidden in the all-visible mode.
            if (OnlyOneNeedsToBeVisible)
            {
                // If no Visibility values are left, Any is false, so the result is Hidden.
                return (pValue.Where(x => x.GetType() == typeof(Visibility)).Any(x => (Visibility)x == Visibility.Visible) ?
                          Visibility.Visible :
                          Visibility.Hidden);

            }
            else
            {
                // If no Visibility values are left, All is true, so the result is Visible.
                return (pValue.Where(x => x.GetType() == typeof(Visibility)).All(x => (Visibility)x == Visibility.Visible) ?
                          Visibility.Visible :
                          Visibility.Hidden);

            }

        }



        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("Converter cannot convert back.");
        }


        #endregion


    }
}
