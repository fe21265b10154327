#region Using

using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Jam.UI.Controls
{
    /// <summary>
    /// Implements a <see cref="DataGrid"/> that additionaly exposes the read-only property <see cref="SelectedItems"/> that you can use to bind
    /// to it. To bind to <see cref="SelectedItems"/> you must use <code>Mode=OneWayToSource</code> because the property is read-only.
    /// </summary>
    public class BindableMultiSelectDataGrid : DataGrid
    {
        /// <summary>
        /// See <see cref="SelectedItems"/>
        /// </summary>
        public static readonly DependencyProperty cSelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(BindableMultiSelectDataGrid), new PropertyMetadata());

        /// <summary>
        /// Gets a collection of currently selected items. Making this property read-only allows you to bind to it.
        /// <para>
        /// In your xaml use the following to bind this property to a property of your view-model:
        /// <code lang="xml">
        /// xmlns:controls="clr-namespace:Jam.UI.Controls;assembly=Jam.UI"
        /// 
        /// &lt;controls:BindableMultiSelectDataGrid Grid.Row="2" ItemsSource="{Binding Rows}" SelectedItems="{Binding MyPropertyInYourViewModel, Mode=OneWayToSource}">
        /// </code>
        /// </para>
        /// </summary>
        public IList SelectedItems
        {
            // Null until the selection changes for the first time, since the property has no
            // default value.
            get { return (IList)GetValue(cSelectedItemsProperty); }
            // Bindings write through SetValue, not this setter, so this throw only stops direct
            // assignment in code.
            set { throw new Exception("This property is read-only. To bind to it you must use 'Mode=OneWayToSource'."); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs pEvent)
        {
            base.OnSelectionChanged(pEvent);
            // Set after the base handler has updated the selection, so a OneWayToSource binding
            // passes the current selection to the source.
            SetValue(cSelectedItemsProperty, base.SelectedItems);
        }
    }
}
