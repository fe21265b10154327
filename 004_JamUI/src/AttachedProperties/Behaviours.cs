/*
 * Lets a bound ICommand run when a DataGridRow is double-clicked, passing the row's item as the
 * parameter. Setting the attached property adds a single shared static handler to the row, and
 * clearing it removes that handler. The handler looks up the command at click time, so a command
 * swapped in later is the one that runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jam.UI.AttachedProperties
{
    public static class Behaviours
    {

        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.RegisterAttached("DoubleClickCommand", typeof(ICommand), typeof(Behaviours), new PropertyMetadata(DoubleClickPropertyChanged)); 

        public static void SetDoubleClickCommand(DependencyObject pDependencyObject, ICommand pValue)
        {
            pDependencyObject.SetValue(DoubleClickCommandProperty, pValue);
        }

        public static ICommand GetDoubleClickCommand(DependencyObject pDependencyObject)
        {
            return (ICommand)pDependencyObject.GetValue(DoubleClickCommandProperty);
        }


        private static void DoubleClickPropertyChanged(
            DependencyObject pDependencyObject,
            DependencyPropertyChangedEventArgs pEvent)
        {
            var rowControl = pDependencyObject as DataGridRow;

            // Elements other than DataGridRow are ignored, so the property has no effect on them.
            if (rowControl == null)
                return;

            if (pEvent.NewValue != null)
            {
                // A change from one command to another keeps the handler already added.
                if (pEvent.OldValue == null)
                    rowControl.AddHandler(
                        Control.MouseDoubleClickEvent,
                        new RoutedEventHandler(DataGridMouseDoubleClick));
                return;
            }

            // A new delegate still matches the one that was added, because both wrap the same
            // static method.
            rowControl.RemoveHandler(
                Control.MouseDoubleClickEvent,
                new RoutedEventHandler(DataGridMouseDoubleClick));
        }

        private static void DataGridMouseDoubleClick(object pSender, RoutedEventArgs pEvent)
        {
            var dataGridRow = pSender as DataGridRow;

            ICommand doubleClickCommand;

            if (dataGridRow == null)
                return;

            doubleClickCommand = GetDoubleClickCommand(dataGridRow);

            // CanExecute gates the call, and both calls get the row's data item, not the row
            // itself.
            if (doubleClickCommand.CanExecute(dataGridRow.Item))
            {
                doubleClickCommand.Execute(dataGridRow.Item);
            }
        }
    }
}
