using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Jam.Diagnostics.Logging.WindowsEventLog;

namespace Jam.ComponentModel
{
    /// <summary>
    /// The icon cell of a log list: the icon of the row's entry type.
    /// </summary>
    public class LogImageCell<T> : DataGridViewImageCell where T : LogObjectAdapterWindowsEventLog
    {
        #region Methods

        /// <summary>
        /// The icon of errors, of warnings, or of every other type.
        /// </summary>
        public static Image GetIconForType(EventLogEntryType pType)
        {
            switch (pType)
            {
                case EventLogEntryType.Error:
                    return Properties.Resources.Error_16x16_72;
                case EventLogEntryType.Warning:
                    return Properties.Resources.Warning_16x16_72;
                default:
                    return Properties.Resources.Info_16x16_72;
            }
        }

        protected override object GetFormattedValue(object pValue, int pRowIndex, ref DataGridViewCellStyle pCellStyle, System.ComponentModel.TypeConverter pValueTypeConverter, System.ComponentModel.TypeConverter pFormattedValueTypeConverter, DataGridViewDataErrorContexts pContext)
        {
            var lEntry = pRowIndex >= 0 && DataGridView != null ? DataGridView.Rows[pRowIndex].DataBoundItem as T : null;
            return lEntry == null ? null : GetIconForType(lEntry.LogType);
        }

        #endregion
    }

    /// <summary>
    /// The icon column of a log list, made of TCell cells.
    /// </summary>
    public class LogImageColumn<T, TCell> : DataGridViewImageColumn where T : LogObjectAdapterWindowsEventLog where TCell : LogImageCell<T>, new()
    {
        #region Constructors

        public LogImageColumn()
        {
            CellTemplate = new TCell();
            Width = 24;
            Resizable = DataGridViewTriState.False;
        }

        #endregion
    }
}
