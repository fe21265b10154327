using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Jam.UI.AttachedProperties
{
    /// <summary>
    /// Attached properties relating to the behavior of the resizing of DataGrid Columns.
    /// </summary>
    public static class DataGridColumnResize
    {
        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> used to store the width desired.
        /// </summary>
        public static readonly DependencyProperty cWidthProperty = DependencyProperty.RegisterAttached("Width", typeof(string), typeof(DataGridColumnResize), new PropertyMetadata(OnSetWidthCallback));

        /// <summary>
        /// The underlying <see cref="DependencyProperty"/> used to store the behavior objects.
        /// </summary>
        public static readonly DependencyProperty cDataGridColumnResizeBehaviorProperty = DependencyProperty.RegisterAttached("DataGridColumnResizeBehavior", typeof(DataGridColumnResizeBehavior), typeof(DataGridColumnResize), null);

// ReSharper disable InconsistentNaming
        /// <summary>
        /// Backing field for determining if resizing is enabled or not.
        /// </summary>
        public static readonly DependencyProperty cEnabledProperty = DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(DataGridColumnResize), new PropertyMetadata(OnSetEnabledCallback));
        /// <summary>
        /// Backing field for storing the view specific resizing behavior.
        /// </summary>
        public static readonly DependencyProperty cDataGridViewResizeBehaviorProperty = DependencyProperty.RegisterAttached("DataGridViewResizeBehaviorProperty", typeof(DataGridViewResizeBehavior), typeof(DataGridColumnResize), null);
// ReSharper restore InconsistentNaming
        /// <summary>
        /// Helper function to get the <see cref="cWidthProperty"/> value from the specified dependency object.
        /// </summary>
        /// <param name="pDependencyObject">The dependency object whose width value is required.</param>
        /// <returns>The width specification value.</returns>
        public static string GetWidth(DependencyObject pDependencyObject)
        {
            return (string)pDependencyObject.GetValue(cWidthProperty);
        }

        /// <summary>
        /// Helper function to set the <see cref="cWidthProperty"/> value on the specified dependency object.
        /// </summary>
        /// <param name="pDependencyObject">The dependency object whose width value is required to be set.</param>
        /// <param name="pValue">The value to store on the dependency object.</param>
        public static void SetWidth(DependencyObject pDependencyObject, string pValue)
        {
            pDependencyObject.SetValue(cWidthProperty, pValue);
        }

        /// <summary>
        /// Helper function to get the <see cref="cEnabledProperty"/> value from the specified dependency object.
        /// </summary>
        /// <param name="pDependencyObject">The dependency object to query.</param>
        /// <returns>True if the DataGrid resizing is enabled, false otherwise.</returns>
        public static bool GetEnabled(DependencyObject pDependencyObject)
        {
            return (bool)pDependencyObject.GetValue(cEnabledProperty);
        }

        /// <summary>
        /// Helper function to set the <see cref="cEnabledProperty"/> value on the specified dependency object.
        /// </summary>
        /// <param name="pDependencyObject">The dependency object whose value is to be set.</param>
        /// <param name="pValue">The value to store.</param>
        public static void SetEnabled(DependencyObject pDependencyObject, bool pValue)
        {
            pDependencyObject.SetValue(cEnabledProperty, pValue);
        }

        /// <summary>
        /// Handle the setting of the width of a column header.
        /// </summary>
        /// <param name="pDependencyObject">The dependency object to which the value is being stored.</param>
        /// <param name="e">Details of the event.</param>
        private static void OnSetWidthCallback(DependencyObject pDependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var c = pDependencyObject as DataGridColumn;

            if (null == c)
            {
                // Attaching Width to anything other than a DataGridColumn is reported and
                // otherwise ignored.
                System.Console.Error.WriteLine("Error: Expected type DataGridColumn but found " + pDependencyObject.GetType().Name);
                return;
            }

            var b = GetOrCreateBehavior(c);

            // A non-string value becomes null, which the behavior treats as a proportional weight
            // of 1.
            b.Width = e.NewValue as string;
        }

        /// <summary>
        /// Handle the <see cref="cEnabledProperty"/> being changed.
        /// </summary>
        /// <param name="pDependencyObject">The object whose <see cref="cEnabledProperty"/> value is being set.</param>
        /// <param name="e">Details of the event.</param>
        private static void OnSetEnabledCallback(DependencyObject pDependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var c = pDependencyObject as DataGrid;

            if (null == c)
            {
                System.Console.Error.WriteLine("Error: Expected type ListView but found " + pDependencyObject.GetType().Name);
                return;
            }

            var b = GetOrCreateBehavior(c);
            b.Enabled = (bool)e.NewValue;
        }

        /// <summary>
        /// Get or create the resizing behavior for the specified control.
        /// </summary>
        /// <param name="pElement">The <see cref="DataGrid"/> instance for which to get or create the resizing behavior.</param>
        /// <returns>The resizing behavior.</returns>
        private static DataGridViewResizeBehavior GetOrCreateBehavior(DataGrid pElement)
        {
            // One behavior per grid is cached on the grid, so setting Enabled again reuses the
            // same timer and event subscriptions instead of creating new ones.
            var b = pElement.GetValue(cDataGridViewResizeBehaviorProperty) as DataGridViewResizeBehavior;

            if (null == b)
            {
                b = new DataGridViewResizeBehavior(pElement);
                pElement.SetValue(cDataGridViewResizeBehaviorProperty, b);
            }

            return b;
        }

        /// <summary>
        /// Get or create the resizing behavior for the specified control.
        /// </summary>
        /// <param name="pElement">The <see cref="DataGridColumn"/> instance for which to get or create the resizing behavior.</param>
        /// <returns>The resizing behavior.</returns>
        private static DataGridColumnResizeBehavior GetOrCreateBehavior(DataGridColumn pElement)
        {
            // One behavior per column, cached on the column; later Width changes update this
            // instance, and the next resize reads the new value.
            var b = pElement.GetValue(cDataGridColumnResizeBehaviorProperty) as DataGridColumnResizeBehavior;

            if (null == b)
            {
                b = new DataGridColumnResizeBehavior(pElement);
                pElement.SetValue(cDataGridColumnResizeBehaviorProperty, b);
            }

            return b;
        }

        internal class DataGridColumnResizeBehavior
        {
            private readonly DataGridColumn m_Element;

            public DataGridColumnResizeBehavior(DataGridColumn pElement)
            {
                m_Element = pElement;
            }

            public string Width { get; set; }

            /// <summary>
            /// A parsed value of 0 counts as fixed, but a negative number such as "-5" does not and
            /// falls to the proportional rules.
            /// </summary>
            public bool IsStatic
            {
                get
                {
                    return StaticWidth >= 0;
                }
            }

            /// <summary>
            /// A Width that parses as a plain number is a fixed pixel width; anything else,
            /// including null, reports -1 and is treated as proportional.
            /// </summary>
            public double StaticWidth
            {
                get
                {
                    double w;

                    return !double.TryParse(Width, NumberStyles.Float, CultureInfo.InvariantCulture, out w) ? -1 : w;
                }
            }

            public double Percentage
            {
                get
                {
                    return IsStatic ? 0 : Multiplier * 100;
                }
            }

            /// <summary>
            /// Values other than "&lt;number&gt;*" fall back to a weight of 1, so "auto" or an
            /// unparsable "x*" share space like "*"; so does a null Width, which fails the numeric
            /// parse and is proportional.
            /// </summary>
            public double Multiplier
            {
                get
                {
                    if ("*" == Width)
                        return 1;

                    if ("1*" == Width)
                        return 1;

                    if (Width == null || !Width.EndsWith("*", StringComparison.OrdinalIgnoreCase))
                        return 1;

                    double p;
                    // Strips the trailing star, so "2.5*" parses 2.5; parsing uses the invariant
                    // number format of markup.
                    var result = double.TryParse(Width.Substring(0, Width.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out p);

                    return result ? p : 1;
                }
            }

            public void SetWidth(double pAllowedSpace, double pTotalPercentage)
            {
                if (IsStatic)
                {
                    m_Element.Width = StaticWidth;
                }
                else
                {
                    // Each proportional column gets its share of the total. Example: "2*" and "*"
                    // give 200 and 100 percent; with 400 px free they get 400*(200/300) = 266.67
                    // and 133.33 px. A negative free space yields negative widths.
                    var allocation = pAllowedSpace*(Percentage/pTotalPercentage);
                    m_Element.Width = allocation;
                }
            }
        }

        internal class DataGridViewResizeBehavior : IDisposable
        {
            /// <summary>
            /// Define the amount of margin, in pixels, between the end of the
            /// listview and the end of the view port such that no horizontal scroll bars appear.
            /// </summary>
            private const int cMargin = 10;
            private const long cRefreshTime = -1;

            /// <summary>
            /// Define the amount of time in milliseconds between the last size change and the
            /// re-sizing of the view.  This limits the number of times the resize occurs and the
            /// resizing of the actual sizing event for quite a silky soft
            /// experience.
            /// </summary>
            private const long cDelay = 100;

            private readonly DataGrid m_Element;
            private readonly System.Threading.Timer m_Timer;

            public DataGridViewResizeBehavior(DataGrid pElement)
            {
                if (null == pElement)
                    throw new ArgumentNullException("pElement");

                m_Element = pElement;

                pElement.Loaded += OnLoaded;

                // SizeChanged is re-attached only after Resize has set column widths, so the
                // resize itself does not restart the delay and loop.
                Action resizeAndEnableSize = ()=>
                {
                    Resize();
                    m_Element.SizeChanged += OnSizeChanged; 
                };

                // The timer fires once (period -1 disables repeats) on a thread-pool thread, so
                // the resize is marshalled to the UI dispatcher before touching the grid; it runs
                // cDelay ms after construction and again after each width change.
                m_Timer = new System.Threading.Timer(_ => System.Windows.Application.Current.Dispatcher.BeginInvoke(resizeAndEnableSize), null, cDelay, cRefreshTime);
            }

            public bool Enabled { get; set; }

            private void OnLoaded(object pSender, RoutedEventArgs pEvent)
            {
                // Subscribing on Loaded as well as after each timed resize can attach the handler
                // twice; a double subscription is removed one instance per width change.
                m_Element.SizeChanged += OnSizeChanged;
            }

            private void OnSizeChanged(object pSender, SizeChangedEventArgs pEvent)
            {
                if (pEvent.WidthChanged)
                {
                    // Unhooking here and re-arming the one-shot timer means a burst of width
                    // changes yields a single resize cDelay ms after the first; changes during the
                    // wait are not observed separately, since the resize reads ActualWidth when it
                    // runs.
                    m_Element.SizeChanged -= OnSizeChanged;
                    m_Timer.Change(cDelay, cRefreshTime);
                }
            }

            private void Resize()
            {
                // Enabled defaults to false, so a grid with column widths but no Enabled setting
                // keeps its columns untouched even though the timer still fires.
                if (!Enabled)
                    return;

                double w = m_Element.ActualWidth;

                // Before layout the grid reports zero width; sizing then would give proportional
                // columns negative widths from the margin.
                if (w == 0)
                    return;

                // Free space is the grid width minus fixed columns and columns without a behavior,
                // less cMargin. Example: a 600 px grid with a 150 px fixed column and a 40 px
                // plain column leaves 600 - 190 - 10 = 400 px.
                var allowable = w - GetAllocatedSpace(m_Element);
                allowable -= cMargin;

                // The total covers every column with a behavior; fixed columns add 0 percent. If
                // every column is fixed the total is 0, and only the fixed branch of SetWidth is
                // taken, so no division happens.
                var totalPercentage = DataGridColumnResizeBehaviors(m_Element).Sum(x=>x.Percentage);

                foreach (var item in DataGridColumnResizeBehaviors(m_Element))
                {
                    item.SetWidth(allowable, totalPercentage);
                }
            }

            /// <summary>
            /// Get the collection of <see cref="DataGridColumnResizeBehavior"/> objects.
            /// </summary>
            /// <param name="gv">The source <see cref="DataGrid"/> object from which to get the behaviors.</param>
            /// <returns>The collection of behaviors.</returns>
            private static IEnumerable<DataGridColumnResizeBehavior> DataGridColumnResizeBehaviors(DataGrid gv)
            {
                foreach (System.Windows.Controls.DataGridColumn item in gv.Columns)
                {
                    // Only columns that have had an attached Width set carry a behavior; the rest
                    // are skipped here and counted by their current ActualWidth in
                    // GetAllocatedSpace.
                    var b = item.GetValue(DataGridColumnResize.cDataGridColumnResizeBehaviorProperty) as DataGridColumnResizeBehavior;
                    if (null != b)
                        yield return b;
                }
            }

            private static double GetAllocatedSpace(DataGrid gv)
            {
                double w = 0;

                foreach (System.Windows.Controls.DataGridColumn item in gv.Columns)
                {
                    var b = item.GetValue(DataGridColumnResize.cDataGridColumnResizeBehaviorProperty) as DataGridColumnResizeBehavior;
                    if (null != b)
                    {
                        if (b.IsStatic)
                        {
                            w += b.StaticWidth;
                        }
                    }
                    else
                    {
                        w += item.ActualWidth;
                    }
                }
   
                return w;
            }

            protected virtual void Dispose(bool pDisposing)
            {
                if (pDisposing)
                {
                    // Disposing stops any pending resize; event subscriptions on the grid are left
                    // in place.
                    m_Timer.Dispose();
                }
            }

            public void Dispose()
            {
                Dispose(true);

                GC.SuppressFinalize(this);
            }
        }
    }
}
