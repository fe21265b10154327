/*
 * ZoomSlider is a user control that holds a zoom factor for another element, ControlToOverlay, and
 * shows a percentage overlay on that element while zooming. When the control is loaded it resets
 * Value to DefaultValue and, through the Try methods, hooks into the target: size changes refresh
 * SliderToScrollBarMargin, and the mouse wheel steps Value between Minimum and Maximum. Ctrl with
 * a middle click resets Value, and the ZoomOverlayAdorner is added to or removed from the target's
 * adorner layer. Every Value change raises PropertyChanged and rewrites the overlay text. If the
 * control is hidden when the mouse listeners are attached, holding Ctrl over the target makes it
 * visible until Ctrl is released.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using Jam.ExtensionMethods;
using Jam.UI.Adorners;
using Jam.UI.Converters;

namespace Jam.UI.Controls
{
  /// <summary>
  /// Interaction logic for ZoomSlider.xaml
  /// </summary>
  public partial class ZoomSlider : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Extra gap added to a visible scrollbar's size in SliderToScrollBarMargin, e.g. a 17-unit
    /// horizontal scrollbar gives a bottom margin of 22.
    /// </summary>
    private const int cMargin = 5;
    /// <summary>
    /// Turns Value into the overlay's font size in UpdateAdorner.
    /// </summary>
    private readonly ZoomToFontSizeConverter m_ZoomConverter = new ZoomToFontSizeConverter();
    /// <summary>
    /// Both stay null until TryCreateOverlayAdorner succeeds; ShowAdorner and HideAdorner do
    /// nothing while either is null.
    /// </summary>
    private ZoomOverlayAdorner m_Adorner;
    private AdornerLayer m_AdornerLayer;

    /// <summary>
    /// Backing field for Value, a plain CLR property whose changes are announced through
    /// INotifyPropertyChanged rather than a dependency property.
    /// </summary>
    private double m_Value;
    /// <summary>
    /// Keeps the wheel, mouse and key handlers from being attached twice when Loaded is raised
    /// again.
    /// </summary>
    private bool m_MouseListenersAdded;

    /// <summary>
    /// The default is an empty string, which is not a UIElement, so every cast of it to an element
    /// gives null and no hooks are attached until a real element is set.
    /// </summary>
    public static readonly DependencyProperty cControlToOverlayProperty = DependencyProperty.Register("ControlToOverlay", typeof(object), typeof(ZoomSlider), new PropertyMetadata(String.Empty));
    public static readonly DependencyProperty cMinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(ZoomSlider), new PropertyMetadata(0.0d));
    /// <summary>
    /// Minimum and Maximum both default to 0, so unless they are set, the wheel clamps every step
    /// to 0.
    /// </summary>
    public static readonly DependencyProperty cMaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(ZoomSlider), new PropertyMetadata(0.0d));
    public static readonly DependencyProperty cDefaultValueProperty = DependencyProperty.Register("DefaultValue", typeof(double), typeof(ZoomSlider), new PropertyMetadata(0.0d));
    /// <summary>
    /// With the P0 overlay format, the default step of 0.1 moves the displayed zoom by 10 percent.
    /// </summary>
    public static readonly DependencyProperty cSteppingValueProperty = DependencyProperty.Register("SteppingValue", typeof(double), typeof(ZoomSlider), new PropertyMetadata(0.1));
    public static readonly DependencyProperty cTicksProperty = DependencyProperty.Register("Ticks", typeof(DoubleCollection), typeof(ZoomSlider));
    public static readonly DependencyProperty cIsSnapToTickEnabledProperty = DependencyProperty.Register("IsSnapToTickEnabled", typeof(bool), typeof(ZoomSlider), new PropertyMetadata(false));
    public static readonly DependencyProperty cOverlayFontSizeProperty = DependencyProperty.Register("OverlayFontSize", typeof(double), typeof(ZoomSlider), new PropertyMetadata(SystemFonts.MessageFontSize));
    public static readonly DependencyProperty cOverlayForegroundProperty = DependencyProperty.Register("OverlayForeground", typeof(Brush), typeof(ZoomSlider), new PropertyMetadata(Brushes.Black));
    public static readonly DependencyProperty cOverlayBackgroundProperty = DependencyProperty.Register("OverlayBackground", typeof(Brush), typeof(ZoomSlider), new PropertyMetadata(Brushes.White));
    public static readonly DependencyProperty cOverlayOpacityProperty = DependencyProperty.Register("OverlayOpacity", typeof(double), typeof(ZoomSlider), new PropertyMetadata(0.75));


    /// <summary>
    /// The setter does no clamping, so callers keep Value within Minimum and Maximum; it notifies
    /// and refreshes the overlay even when the value is unchanged.
    /// </summary>
    public double Value
    {
      get
      {
        return this.m_Value;
      }
      set
      {
        this.m_Value = value;
        this.OnPropertyChanged("Value");
        this.UpdateAdorner();
      }
    }

    public object ControlToOverlay
    {
      get
      {
        return this.GetValue(ZoomSlider.cControlToOverlayProperty);
      }
      set
      {
        this.SetValue(ZoomSlider.cControlToOverlayProperty, value);
      }
    }

    public double Minimum
    {
      get
      {
        return (double)this.GetValue(ZoomSlider.cMinimumProperty);
      }
      set
      {
        this.SetValue(ZoomSlider.cMinimumProperty, value);
      }
    }

    public double Maximum
    {
      get
      {
        return (double)this.GetValue(ZoomSlider.cMaximumProperty);
      }
      set
      {
        this.SetValue(ZoomSlider.cMaximumProperty, value);
      }
    }

    public double DefaultValue
    {
      get
      {
        return (double)this.GetValue(ZoomSlider.cDefaultValueProperty);
      }
      set
      {
        this.SetValue(ZoomSlider.cDefaultValueProperty, value);
      }
    }

    public double SteppingValue
    {
      get
      {
        return (double)this.GetValue(ZoomSlider.cSteppingValueProperty);
      }
      set
      {
        this.SetValue(ZoomSlider.cSteppingValueProperty, value);
      }
    }

    public DoubleCollection Ticks
    {
      get
      {
        return (DoubleCollection)this.GetValue(ZoomSlider.cTicksProperty);
      }
      set
      {
        this.SetValue(ZoomSlider.cTicksProperty, value);
      }
    }

    public bool IsSnapToTickEnabled
    {
      get
      {
        return (bool)this.GetValue(ZoomSlider.cIsSnapToTickEnabledProperty);
      }
      set
      {
        this.SetValue(ZoomSlider.cIsSnapToTickEnabledProperty, value);
      }
    }

    public double OverlayFontSize
    {
      get
      {
        return (double)this.GetValue(cOverlayFontSizeProperty);
      }
      set
      {
        this.SetValue(cOverlayFontSizeProperty, value);
      }
    }

    public Brush OverlayForeground
    {
      get
      {
        return (Brush)this.GetValue(cOverlayForegroundProperty);
      }
      set
      {
        this.SetValue(cOverlayForegroundProperty, value);
      }
    }

    public Brush OverlayBackground
    {
      get
      {
        return (Brush)this.GetValue(cOverlayBackgroundProperty);
      }
      set
      {
        this.SetValue(cOverlayBackgroundProperty, value);
      }
    }

    public double OverlayOpacity
    {
      get
      {
        return (double)this.GetValue(cOverlayOpacityProperty);
      }
      set
      {
        this.SetValue(cOverlayOpacityProperty, value);
      }
    }

    /// <summary>
    /// The control's own Margin, captured on the first read of SliderToScrollBarMargin and used as
    /// the base for every later result.
    /// </summary>
    private Thickness m_OriginalMargin;
    private bool m_IsOriginalMarginSet;
    /// <summary>
    /// Set only when a Ctrl press made the hidden control visible, so a Ctrl release hides it again
    /// only in that case.
    /// </summary>
    private bool m_CtrlKeyIsDown;

    /// <summary>
    /// When you set a Margin to a Slider, bad things happen.
    /// So, we use its parent ZoomSlider.
    /// If the ZoomSlider has margins, we need to make sure they don't change the size of the Slider.
    /// Hence this hack.
    /// </summary>
    public Thickness SliderToScrollBarMargin
    {
      get
      {
        // Margin is captured once, so later changes to this control's Margin are not reflected
        // here.
        if (this.m_IsOriginalMarginSet == false)
        {
          this.m_OriginalMargin = this.Margin;
          this.m_IsOriginalMarginSet = true;
        }

        // Thickness is a struct, so this is a copy that can be changed without touching
        // m_OriginalMargin.
        Thickness margin = this.m_OriginalMargin;

        if (this.ControlToOverlay is DependencyObject)
        {
          ScrollViewer viewer = Utils.FindVisualChild<ScrollViewer>(this.ControlToOverlay as DependencyObject);
          if (viewer != null)
          {
            // The bottom margin follows the horizontal scrollbar: it grows by the bar's height
            // while the bar is visible and returns to the original bottom when it is not.
            if (viewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
              // Example scenario: zoom to an image in such a way that the image grows beyond visible area, and thus a horizontal scrollbar appears,
              // then decrease the Zoom level slowly...  This code section prevents some weird layout bug.
              ScrollBar scrollBar = Utils.FindVisualChild<ScrollBar>(this.ControlToOverlay as DependencyObject,
                delegate(ScrollBar bar)
                {
                  return bar.Orientation == Orientation.Horizontal;
                }
                );

              if (scrollBar != null)
              {
                // Before layout ActualHeight is 0, so the declared Height is used instead.
                double scrollBarHeight = scrollBar.ActualHeight <= 0 ? scrollBar.Height : scrollBar.ActualHeight;
                margin.Bottom = scrollBarHeight + cMargin;
              }
            }
            else
            {
              margin.Bottom = this.m_OriginalMargin.Bottom;
            }

            // The same rule applies on the right for the vertical scrollbar.
            if (viewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
              // Example scenario: zoom to an image in such a way that the image grows beyond visible area, and thus a vertical scrollbar appears,
              // then decrease the Zoom level slowly...  This code section prevents some weird layout bug.
              ScrollBar scrollBar = Utils.FindVisualChild<ScrollBar>(this.ControlToOverlay as DependencyObject,
                delegate(ScrollBar bar)
                {
                  return bar.Orientation == Orientation.Vertical;
                }
                );

              if (scrollBar != null)
              {
                double scrollBarWidth = scrollBar.ActualWidth <= 0 ? scrollBar.Width : scrollBar.ActualWidth;
                margin.Right = scrollBarWidth + cMargin;
              }
            }
            else
            {
              margin.Right = this.m_OriginalMargin.Right;
            }
          }
        }

        return margin;
      }
    }

    /// <summary>
    /// A size change of the target can show or hide its scrollbars, so listeners are told to read
    /// SliderToScrollBarMargin again.
    /// </summary>
    private void ControlOnSizeChanged(object pSender, SizeChangedEventArgs pSizeChangedEventArgs)
    {
      this.OnPropertyChanged("SliderToScrollBarMargin");
    }

    public ZoomSlider()
    {
      this.InitializeComponent();
      this.Loaded += OnLoaded;
    }

    private void OnLoaded(object pSender, RoutedEventArgs pRoutedEventArgs)
    {
      // Every Loaded event resets the zoom to DefaultValue.
      this.Value = this.DefaultValue;

      // An empty-string target passes this check, but each Try method casts it and then does
      // nothing.
      if (this.ControlToOverlay != null)
      {
        this.TryAddSizeChangedListener();
        this.TryCreateOverlayAdorner();
        this.TryAddMouseListeners();
      }
    }

    private void TryAddSizeChangedListener()
    {
      FrameworkElement controlToOverlay = this.ControlToOverlay as FrameworkElement;
      if (controlToOverlay != null)
      {
        // Removed first, so a control loaded again keeps one handler.
        controlToOverlay.SizeChanged -= this.ControlOnSizeChanged;
        controlToOverlay.SizeChanged += this.ControlOnSizeChanged;
      }
    }

    private void TryCreateOverlayAdorner()
    {
      // The adorner is created once; if no adorner layer is found, m_Adorner stays null and a
      // later Loaded event tries again.
      if (this.m_Adorner != null)
      {
        return;
      }

      UIElement controlToOverlay = this.ControlToOverlay as UIElement;
      if (controlToOverlay == null)
      {
        return;
      }

      this.m_AdornerLayer = AdornerLayer.GetAdornerLayer(controlToOverlay);
      if (this.m_AdornerLayer == null)
      {
        return;
      }

      // Brushes and opacity are copied once at creation, so later changes to the Overlay
      // properties do not reach this adorner.
      this.m_Adorner = new ZoomOverlayAdorner(controlToOverlay) { OverlayForeground = this.OverlayForeground,
        OverlayBackground = this.OverlayBackground,
        OverlayOpacity = this.OverlayOpacity
      };

      // While the overlay covers the target it receives the mouse input, so it is routed to the
      // same wheel and click handlers to keep zooming and resetting.
      this.m_Adorner.PreviewMouseWheel += this.ControlPreviewMouseWheel;
      this.m_Adorner.PreviewMouseDown += this.ControlPreviewMouseDown;
    }

    private void TryAddMouseListeners()
    {
      if (this.m_MouseListenersAdded == true)
      {
        return;
      }

      UIElement controlToOverlay = this.ControlToOverlay as UIElement;
      if (controlToOverlay != null)
      {
        controlToOverlay.PreviewMouseWheel += this.ControlPreviewMouseWheel;
        controlToOverlay.PreviewMouseDown += this.ControlPreviewMouseDown;
      }

      // The flag is set even when the target is not a UIElement, so later Loaded events do not
      // retry.
      this.m_MouseListenersAdded = true;

      // Ctrl-to-show applies only if the control is hidden at this moment; a control that starts
      // visible never gets the key handlers.
      if (this.Visibility == Visibility.Hidden && controlToOverlay != null)
      {
        controlToOverlay.PreviewKeyDown += this.control_PreviewKeyDown;
        controlToOverlay.PreviewKeyUp += this.control_PreviewKeyUp;
      }
    }

    void control_PreviewKeyUp(object sender, KeyEventArgs e)
    {
      // On release of either Ctrl key, the control is hidden and the overlay removed, but only if
      // the Ctrl press made it visible.
      if ((e.Key == Key.LeftCtrl) || (e.Key == Key.RightCtrl))
      {
        if(this.Visibility == Visibility.Visible)
        {
          if (this.m_CtrlKeyIsDown)
          {
            this.Visibility = Visibility.Hidden;
            this.HideAdorner();
            this.m_CtrlKeyIsDown = false;
          }
        }
      }
    }

    void control_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // A Ctrl press over the target shows the hidden control and records that it did so.
      if ((e.Key == Key.LeftCtrl) || (e.Key == Key.RightCtrl))
      {
        if (this.Visibility != Visibility.Visible)
        {
          this.Visibility = Visibility.Visible;
          this.m_CtrlKeyIsDown = true;
        }
      }
    }

    void ControlPreviewMouseWheel(object pSender, MouseWheelEventArgs pArgs)
    {
     // The overlay appears only with Ctrl held, but the wheel changes Value either way.
     if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
     {
      this.ShowAdorner();
     }
      // Example: Value 1.0, step 0.1, positive Delta gives 1.1; with Maximum 1.05 the next line
      // clamps it to 1.05, and the following line raises anything below Minimum.
      double newScale = this.Value + (pArgs.Delta > 0 ? this.SteppingValue : -this.SteppingValue);
      newScale = newScale < this.Maximum ? newScale : this.Maximum;
      newScale = newScale > this.Minimum ? newScale : this.Minimum;
      this.Value = newScale;
    }

    void ControlPreviewMouseDown(object pSender, MouseButtonEventArgs pArgs)
    {
      if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
      {
        // Ctrl plus a middle-button press resets the zoom to DefaultValue.
        if (pArgs.MiddleButton == MouseButtonState.Pressed)
    {
      this.SliderReset(pSender, pArgs);
    }
      }
    }

    /// <summary>
    /// Pressing the left button on the slider shows the overlay; SliderPreviewMouseUp removes it on
    /// release.
    /// </summary>
    void SliderPreviewMouseDown(object pSender, MouseButtonEventArgs pEvent)
    {
      if (pEvent.ChangedButton == MouseButton.Left)
      {
        this.ShowAdorner();
      }
    }

    void SliderPreviewMouseUp(object pSender, MouseButtonEventArgs pEvent)
    {
      if (pEvent.ChangedButton == MouseButton.Left)
      {
        this.HideAdorner();
      }
    }

    private void ShowAdorner()
    {
      if (this.m_AdornerLayer == null || this.m_Adorner == null)
      {
        return;
      }

      UIElement element = this.ControlToOverlay as UIElement;
      if (element == null)
      {
        return;
      }

      // The layer is checked first so the same adorner is not added twice when several wheel
      // events arrive.
      Adorner[] adorners = this.m_AdornerLayer.GetAdorners(element);
      if (adorners != null && adorners.Contains(this.m_Adorner))
      {
        return;
      }

      this.m_AdornerLayer.Add(this.m_Adorner);
    }

    private void HideAdorner()
    {
      if (this.m_AdornerLayer == null || this.m_Adorner == null)
      {
        return;
      }

      this.m_AdornerLayer.Remove(this.m_Adorner);
    }

    /// <summary>
    /// The sender and event arguments are ignored; the zoom goes back to DefaultValue.
    /// </summary>
    private void SliderReset(object pSender, MouseButtonEventArgs pEvent)
    {
      this.Value = this.DefaultValue;
    }

    private void SliderZoomIn(object pSender, RoutedEventArgs pEvent)
    {
      // Only the upper bound is checked, since adding a step can only move Value upward.
      double zoom = this.Value + this.SteppingValue;
      this.Value = zoom <= this.Maximum ? zoom : this.Maximum;
    }

    private void SliderZoomOut(object pSender, RoutedEventArgs pEvent)
    {
      // Only the lower bound is checked, since subtracting a step can only move Value downward.
      double zoom = this.Value - this.SteppingValue;
      this.Value = zoom >= this.Minimum ? zoom : this.Minimum;
    }

    private void UpdateAdorner()
    {
      // Before the adorner exists, Value changes update nothing visual.
      if (this.m_Adorner == null)
      {
        return;
      }

      // The P0 format shows Value as a whole percentage; for example, 1.25 appears as 125 percent.
      string text = "Textzoom: {0:P0}".FormatString(this.Value);
      double fontSize = (double)this.m_ZoomConverter.Convert(this.Value, typeof(double), null, CultureInfo.CurrentCulture);
      this.m_Adorner.Update(text, fontSize);
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string pPropertyName)
    {
      // The handler is copied to a local, so an unsubscribe between the null check and the call
      // cannot leave a null delegate to invoke.
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(pPropertyName));
      }
    }
    #endregion
  }
}
