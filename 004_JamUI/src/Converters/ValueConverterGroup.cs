/*
 * Chains the converters held in this list into one converter. Each converter's output becomes the
 * next one's input, and every step gets the same target type, parameter and culture. An empty
 * group returns the value unchanged. The group cannot convert back.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

#endregion // Using Directives

namespace Jam.UI.Converters
{
    [ValueConversion(typeof(Object), typeof(Object))]
    public class ValueConverterGroup
        : List<IValueConverter>, IValueConverter
    {
        #region Methods

        #region IValueConverter Members...

        public object Convert(object pValue, System.Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            // Runs in list order, so the converters must be added in the order the conversion
            // needs.
            return this.Aggregate(pValue, (current, converter) => converter.Convert(current, pTargetType, pParameter, pCulture));
        }

        public object ConvertBack(object pValue, System.Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            throw new NotSupportedException();
        }

        #endregion // IValueConverter Members...

        #endregion // Methods
    }
}
