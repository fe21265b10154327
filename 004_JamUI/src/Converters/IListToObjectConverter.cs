/*
 * Passes a list through to the target unchanged. On the way back, it hands the source an
 * IEnumerable<T>, casting element by element when only an object sequence arrives.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Jam.ExtensionMethods;


namespace Jam.UI.Converters
{
    public class IListToObjectConverter<T> : IValueConverter
    {



        #region Methods


        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            return pValue;

        }



        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {

            if (pValue.IsNull())
                return null;

            IEnumerable<T> lCasted = pValue as IEnumerable<T>;

            // The sequence is returned as it is, without copying.
            if (lCasted.IsNotNull())
                return lCasted;


            // Do control to make sure everything is fine
            IEnumerable<object> lList = pValue as IEnumerable<object>;

            // Covariance lets a list of any reference type match here. Cast runs inside ToList, so
            // an element that is not a T throws InvalidCastException straight away.
            if (lList.IsNotNull())
                return lList.Cast<T>().ToList();


            // Throw exception if value cannot be returned
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Cannot convert to IEnumerable<{0}>.", typeof(T).Name), pValue.ToString());

        }


        #endregion


    }
}
