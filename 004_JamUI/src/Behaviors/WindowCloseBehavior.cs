using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using MessageBox = System.Windows.MessageBox;

namespace Jam.UI.Behaviors
{
  /// <summary>
  /// Windows close behavior
  /// </summary>
  public class WindowCloseBehavior : Behavior<Window>
  {
    public static readonly DependencyProperty CloseButtonProperty =
      DependencyProperty.Register("CloseButton", typeof (Button), typeof (WindowCloseBehavior), new FrameworkPropertyMetadata(null, OnButtonChanged));

    public static readonly DependencyProperty CloseWithEscapeProperty =
      DependencyProperty.Register("CloseWithEscape", typeof (bool), typeof (WindowCloseBehavior));


    /// <summary>
    /// Button to close window (if set)
    /// </summary>
    public Button CloseButton
    {
      get { return (Button) GetValue(CloseButtonProperty); }
      set { SetValue(CloseButtonProperty, value); }
    }


    /// <summary>
    /// Indicates if window should be closed when Escape pressed
    /// </summary>
    public bool CloseWithEscape
    {
      get { return (bool) GetValue(CloseWithEscapeProperty); }
      set { SetValue(CloseWithEscapeProperty, value); }
    }


    /// <summary>
    /// Attach to window
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();
      Window window = AssociatedObject;

      // The window closes when Escape is released, not when it is pressed, if CloseWithEscape
      // is set.
      window.KeyUp += (sender, args) =>
      { 
        if (args.Key != Key.Escape || !CloseWithEscape)
          return;

        // Handled is set before Close so no other handler acts on this key.
        args.Handled = true;
        window.Close();
      };
    }

    
    /// <summary>
    /// Close-button has been attached
    /// </summary>
    private static void OnButtonChanged(DependencyObject pDependencyObject, DependencyPropertyChangedEventArgs pDependencyObjectChangedArgs) 
    {
      // The property is registered only on WindowCloseBehavior, so this cast always matches.
      WindowCloseBehavior behavior = (WindowCloseBehavior) pDependencyObject;
      // The window is read when the button is assigned, and the click handler keeps that
      // reference.
      Window window                = behavior.AssociatedObject;

      Button button = pDependencyObjectChangedArgs.NewValue as Button;

      // Only a newly assigned button gets a handler. A handler added to an earlier button is not
      // removed.
      if (button == null)
        return;

      button.Click += (s, e1) => window.Close();
    }
  }
}
