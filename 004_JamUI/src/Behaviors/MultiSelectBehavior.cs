using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Jam.UI.Behaviors
{
  /// <summary>
  /// Behavior for MultiSelect
  /// </summary>
  public class MultiSelectBehavior : Behavior<MultiSelector>
  {
    /// <summary>
    /// Only a bound collection that implements INotifyCollectionChanged is copied into the selector
    /// and watched. A plain IList only receives the selector's changes.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsProperty =
      DependencyProperty.Register("SelectedItems", typeof (IList), typeof (MultiSelectBehavior), new UIPropertyMetadata(null, SelectedItemsChanged));

    /// <summary>
    /// These two flags stop echoes. A change copied to one side raises that side's event, which
    /// would otherwise copy it straight back.
    /// </summary>
    private bool m_IsUpdatingTarget;
    private bool m_IsUpdatingSource;


    /// <summary>
    /// Selected items of MultiSelector
    /// </summary>
    public IList SelectedItems
    {
      get { return (IList) GetValue(SelectedItemsProperty); }
      set { SetValue(SelectedItemsProperty, value); }
    }


    /// <summary>
    /// Attach to property
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.SelectionChanged += MultiSelectorSelectionChanged;
      // A collection bound before attaching is copied and watched now.
      if (SelectedItems != null)
        SelectedItemsChanged(this, new DependencyPropertyChangedEventArgs(SelectedItemsProperty, null, SelectedItems));
    }


    /// <summary>
    /// Detach from property
    /// </summary>
    protected override void OnDetaching()
    {
      base.OnDetaching();
      AssociatedObject.SelectionChanged -= MultiSelectorSelectionChanged;
      INotifyCollectionChanged collection = SelectedItems as INotifyCollectionChanged;
      if (collection != null)
        collection.CollectionChanged -= SourceCollectionChanged;
    }


    /// <summary>
    /// Event handler for SelectedItems change
    /// </summary>
    private static void SelectedItemsChanged(DependencyObject pDependencyObject, DependencyPropertyChangedEventArgs pEvent)
    {
      MultiSelectBehavior behavior = pDependencyObject as MultiSelectBehavior;

      if (behavior == null)
        return;

      // Without an attached selector there is nothing to copy into, so the new collection is
      // copied and subscribed when the behavior attaches.
      if (behavior.AssociatedObject == null)
        return;

      INotifyCollectionChanged oldValue = pEvent.OldValue as INotifyCollectionChanged;
      INotifyCollectionChanged newValue = pEvent.NewValue as INotifyCollectionChanged;

      // Unhook the previous collection so its later edits no longer reach the selector.
      if (oldValue != null)
      {
        oldValue.CollectionChanged -= behavior.SourceCollectionChanged;
        behavior.AssociatedObject.SelectionChanged -= behavior.MultiSelectorSelectionChanged;
      }
      if (newValue != null)
      {
        // On rebinding, the bound collection wins: the selector's current selection is replaced by
        // its contents. The selector's echo of this copy does not reach the collection.
        try
        {
          behavior.m_IsUpdatingTarget = true;
          behavior.AssociatedObject.SelectedItems.Clear();

          foreach (object item in (IEnumerable) newValue)
            behavior.AssociatedObject.SelectedItems.Add(item);
        }
        finally
        {
          behavior.m_IsUpdatingTarget = false;
        }

        // Removed first, so the selector keeps one handler, the one OnAttached added included.
        behavior.AssociatedObject.SelectionChanged -= behavior.MultiSelectorSelectionChanged;
        behavior.AssociatedObject.SelectionChanged += behavior.MultiSelectorSelectionChanged;
        newValue.CollectionChanged += behavior.SourceCollectionChanged;
      }
    }


    /// <summary>
    /// Event handler for SelectedItems change
    /// </summary>
    public void SourceCollectionChanged(object pSender, NotifyCollectionChangedEventArgs pEvent)
    {
      // The change came from MultiSelectorSelectionChanged writing into the collection, so it is
      // already in the selector.
      if (m_IsUpdatingSource)
        return;

      try
      {
        m_IsUpdatingTarget = true;
        
        // Removals run before additions, so a Replace drops the old item and then selects the new
        // one. A Reset, such as Clear(), carries neither list and leaves the selection as it is.
        if (pEvent.OldItems != null)
        {
          foreach (object item in pEvent.OldItems)
            AssociatedObject.SelectedItems.Remove(item);
        }

        if (pEvent.NewItems != null)
        {
          foreach (object item in pEvent.NewItems)
            AssociatedObject.SelectedItems.Add(item);
        }
      }
      finally
      {
        m_IsUpdatingTarget = false;
      }
    }


    /// <summary>
    /// Event handler for SelectionChanged
    /// </summary>
    private void MultiSelectorSelectionChanged(object pSender, SelectionChangedEventArgs pEvent)
    {
      // The selection change was caused by SourceCollectionChanged, so the bound collection
      // already holds it.
      if (m_IsUpdatingTarget)
        return;
      
      IList selectedItems = SelectedItems;

      if (selectedItems == null)
        return;
      
      try
      {
        m_IsUpdatingSource = true;

        // Only the delta is applied, so items untouched by this change keep their place in the
        // bound collection.
        foreach (object item in pEvent.RemovedItems)
          selectedItems.Remove(item);

        foreach (object item in pEvent.AddedItems)
          selectedItems.Add(item);
      }
      finally
      {
        m_IsUpdatingSource = false;
      }
    }
  }
}
