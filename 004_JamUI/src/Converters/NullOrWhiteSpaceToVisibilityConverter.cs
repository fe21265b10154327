#region Using Directives

using System;
using System.Windows;
using System.Windows.Data;

#endregion // Using Directives

namespace Jam.UI.Converters
{
    /// <summary>
    /// Converting from string to Visibility enumeration property
    /// </summary>
    [ValueConversion(typeof(object), typeof(Visibility))]
    public sealed class NullOrWhiteSpaceToVisibilityConverter
        : IValueConverter
    {
        #region Properties

        /// <summary>
        /// Gets or sets if visibility should be inverted.
        /// </summary>
        public Boolean InvertVisibility
        {
            get;
            set;
        }

        #endregion // Properties

        #region Methods

        #region IValueConverter Members...

        /// <summary>
        /// Convert from string to Visibility enumeration property
        /// </summary>
        /// <param name="pValue">Value provided by binding system</param>
        /// <param name="pTargetType">The type of the target</param>
        /// <param name="pParameter">The converter parameter</param>
        /// <param name="pCulture">The culture</param>
        /// <returns>The converted value</returns>
        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Null counts as empty; otherwise the value's ToString result is tested, so a
            // non-string object whose text is blank or whitespace also counts as empty.
            Boolean lIsNull = pValue == null;
            if (pValue != null)
            {
                lIsNull = String.IsNullOrWhiteSpace(pValue.ToString());
            }

            // With InvertVisibility set, empty values become visible and non-empty ones hidden.
            if (InvertVisibility)
            {
                lIsNull = !lIsNull;
            }

            if (lIsNull == false)
            {
                #region Visible

                return Visibility.Visible;

                #endregion // Visible
            }
            else
            {
                #region Hidden

                // Hidden, not Collapsed, so the element keeps its layout space and the surrounding
                // controls do not shift when the text appears or disappears.
                return Visibility.Hidden;

                #endregion // Hidden
            }
        }

        /// <summary>
        /// Convert back is not possible for this converter, use only in one way mode.
        /// </summary>
        /// <param name="pValue">Value provided by binding system</param>
        /// <param name="pTargetType">The type of the target</param>
        /// <param name="pParameter">The converter parameter</param>
        /// <param name="pCulture">The culture</param>
        /// <returns>Not supported on this object</returns>
        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Binding must be OneWay; any attempt to write back throws.
            throw new InvalidOperationException("Converter cannot convert back.");
        }

        #endregion // IValueConverter Members...

        #endregion // Methods
    }
}
