/*
 * Picks a 16x16 bitmap from the Jam.Properties resources for a Sp2eLogEntry, chosen by its event
 * level, so a view can show it as an icon; conversion works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Jam.Diagnostics.Logging;
using Jam.Diagnostics.Logging.WindowsEventLog;
using Jam.ExtensionMethods;
using Jam.UI.Logging;

namespace Jam.SmartPop2Exchange.WPF
{
    // Inside the namespace, so the alias wins over the namespace Jam.SmartPop2Exchange.Properties.
    using Properties = Jam.Properties;

    public class Sp2eLogEntryToImageConverter : IValueConverter { 

		public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture) {
		    Sp2eLogEntry logEntry = pValue as Sp2eLogEntry;
            if ( logEntry == null ) return null;
		    // Critical and Error share the error icon. Any level not listed here falls through to
		    // the final null, as does a value that is not a Sp2eLogEntry, so no image is shown.
		    switch ( logEntry.Level )
		    {
		        case EventLogLevel.Critical:
		        case EventLogLevel.Error:
		            return Properties.Resources.Error_16x16_72.ToBitmapImage();
		        case EventLogLevel.Warning:
		            return Properties.Resources.Warning_16x16_72.ToBitmapImage();
		        case EventLogLevel.Information:
		            return Properties.Resources.Info_16x16_72.ToBitmapImage();
		    }
		    return null;
		}
        /// <summary>
        /// Throws NotSupportedException, so any binding using this converter must stay one-way.
        /// </summary>
        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture) { throw new NotSupportedException(); }
    }
}
