/*
 * Static WPF helpers: a design-mode check, scrollbar sizes scaled from Windows Forms system
 * metrics, and a depth-first visual tree search for the first element of a type passing an
 * optional filter.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Jam.UI
{
    public static class Utils
    {
        /// <summary>
        /// Gets a value indicating whether this instance is in design mode.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if this instance is in design mode; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsInDesignMode()
        {
            // Regard: http://referencesource.microsoft.com/#WindowsBase/Base/System/Windows/DesignerProperties.cs
            var dependencyObject = new DependencyObject();
            // A fresh unattached object is used, so the result reflects the property's default
            // value rather than any element's own setting.
            return (DesignerProperties.GetIsInDesignMode(dependencyObject));
        }

        public static double SystemVerticalScrollbarWidth
        {
            // Scaled to 80% of the system metric; a 17-pixel width yields 13.6.
            get { return System.Windows.Forms.SystemInformation.VerticalScrollBarWidth * 0.8; }
        }

        public static double SystemHorizontalScrollbarHeight
        {
            get { return System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight * 0.8; }
        }

        public static T FindVisualChild<T>(DependencyObject pDependencyObject) where T : DependencyObject
        {
            return FindVisualChild<T>(pDependencyObject, p => true);
        }

        public static T FindVisualChild<T>(DependencyObject pDependencyObject, Predicate<T> pFilter) where T : DependencyObject
        {
            if (pDependencyObject != null) {
                for (Int32 i = 0; i < VisualTreeHelper.GetChildrenCount(pDependencyObject); ++i) {
                    DependencyObject d = VisualTreeHelper.GetChild(pDependencyObject, i);
                    var t = d as T;
                    if (t != null && pFilter(t)) {
                        return t;
                    }

                    // Searches each child's subtree before the next sibling, so a deeper match
                    // under an earlier child wins.
                    T childInChild = FindVisualChild(d, pFilter);
                    if (childInChild != null) {
                        return childInChild;
                    }
                }
            }

            // Null when the start object is null, has no children, or nothing matches.
            return null;
        }
    }
}
