/*
 * Passes the bound value to the target unchanged and, on the way back, turns whatever sequence the
 * target supplies into an IEnumerable<T> for the source. A null value comes back as null. A value
 * that is already an IEnumerable<T> is returned as is. Any other sequence of objects is cast
 * lazily. Anything else raises an ArgumentException.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Jam.ExtensionMethods;

#endregion // Using Directives

namespace Jam.UI.Converters
{
    public class IEnumerableToObjectConverter<T>
        : IValueConverter
    {
        #region Methods

        #region IValueConverter Members...

        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            return pValue;
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            if (pValue.IsNull())
            {
                return null;
            }

            var lIEnumerableOfT = pValue as IEnumerable<T>;
            if (lIEnumerableOfT.IsNotNull())
            {
                return lIEnumerableOfT;
            }

            // Through covariance this matches sequences of reference-type elements, such as a
            // List<string>. A List<int> is not an IEnumerable<object>, so it falls through to the
            // exception.
            var lIEnumerableOfObject = pValue as IEnumerable<object>;
            if (lIEnumerableOfObject.IsNotNull())
            {
                // Cast<T> is deferred, so an element that is not a T raises InvalidCastException
                // only when the source enumerates the result, not here.
                return lIEnumerableOfObject.Cast<T>();
            }
                    
            throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, "Cannot convert to IEnumerable<{0}>.", typeof(T).Name), pValue.ToString());
        }
        #endregion // IValueConverter Members...

        #endregion // Methods
    }
}
