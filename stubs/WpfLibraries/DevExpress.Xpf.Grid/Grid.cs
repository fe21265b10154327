// STAND-IN for the DevExpress WPF grid (DevExpress.Xpf.Grid), which no package registry serves:
// the grid, its columns and its table view as the project's XAML uses them, over WPF's DataGrid.
// A column shows the property path its FieldName names (e.g. Data.AccountName) of each item.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Grid
{
    /// <summary>A read-only grid over its items (ItemsSource), one row an item.</summary>
    public class GridControl : DataGrid
    {
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IList), typeof(GridControl), null);

        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(TableView), typeof(GridControl), null);

        public GridControl()
        {
            AutoGenerateColumns = false;
            IsReadOnly = true;
        }

        /// <summary>The list that holds the items of the selected rows (bindable, e.g. to a view model's collection).</summary>
        public new IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>How the rows are laid out: as a table.</summary>
        public TableView View
        {
            get { return (TableView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs pArgs)
        {
            base.OnSelectionChanged(pArgs);
            var lSelected = SelectedItems;
            if (lSelected == null)
                return;
            foreach (var lItem in pArgs.RemovedItems)
                lSelected.Remove(lItem);
            foreach (var lItem in pArgs.AddedItems)
                lSelected.Add(lItem);
        }
    }

    /// <summary>A column showing the value at FieldName of each row's item.</summary>
    public class GridColumn : DataGridTextColumn
    {
        private string m_FieldName;

        public string FieldName
        {
            get { return m_FieldName; }
            set
            {
                m_FieldName = value;
                Binding = new Binding(value);
                if (Header == null)
                    Header = value;
            }
        }
    }

    /// <summary>The table layout of a grid (rows under column headers).</summary>
    public class TableView : DependencyObject
    {
    }
}
