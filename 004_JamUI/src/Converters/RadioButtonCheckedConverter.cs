#region Using Directives

using System;
using System.Windows.Data;

#endregion // Using Directives

namespace Jam.UI.Converters
{
    /// <summary>
    /// Converting Radio-button isChecked property.
    /// </summary>
    public class RadioButtonCheckedConverter
        : IValueConverter
    {
        #region IValueConverter Members...

        /// <summary>
        /// Conversion method.
        /// </summary>
        /// <param name="pValue">Radiobutton's IsChecked property.</param>
        /// <param name="pTargetType">Radiobutton button's enum Type</param>
        /// <param name="pParameter">Radiobutton's enum value</param>
        /// <param name="pCulture">Language of GUI</param>
        /// <returns>Result of conversion</returns>
        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Checked when the bound value equals the parameter; a null bound value throws here,
            // so the source must always hold a value.
            return pValue.Equals(pParameter);
        }

        /// <summary>
        /// Conversion method.
        /// </summary>
        /// <param name="pValue">Radiobutton's IsChecked property.</param>
        /// <param name="pTargetType">Radiobutton button's enum Type</param>
        /// <param name="pParameter">Radiobutton's enum value</param>
        /// <param name="pCulture">Language of GUI</param>
        /// <returns>Result of conversion</returns>
        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Only a checked button writes its parameter back to the source.
            if (pValue.Equals(true))
            {
                return pParameter;
            }

            // Unchecking returns DoNothing so the button being deselected does not overwrite the
            // value the newly checked button just set.
            return Binding.DoNothing;
        }

        #endregion // IValueConverter Members...
    }
}
