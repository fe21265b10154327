/*
 * Passes binding values through unchanged in both directions, and can pause an attached debugger
 * so each value can be inspected.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Jam.UI.Converters
{
    public class DebuggingConverter : IValueConverter
    {


        #region Properties


        public bool AutoBreak { get; set; }


        #endregion


        #region Methods


        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {

            // The break comes before the return, so pValue can still be seen in the debugger's
            // locals.
            if (AutoBreak) System.Diagnostics.Debugger.Break();

            return pValue;
        }


        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {

            if (AutoBreak) System.Diagnostics.Debugger.Break();

            return pValue;
        }


        #endregion


    }
}
