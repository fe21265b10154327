/*
 * Declares the bindable properties of an image button: tooltip, image, command, text, layout
 * orientation and text brush. Each CLR property only wraps GetValue and SetValue on its registered
 * dependency property, so values can come from bindings and styles as well as from code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Jam.UI.Controls
{
    public partial class ImageButtonControl
    {
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty cTooltipProperty = DependencyProperty.Register("Tooltip", typeof(string), typeof(ImageButtonControl),
            new PropertyMetadata(string.Empty));
        /// <summary>
        /// With no ImageSource set, the button has no image.
        /// </summary>
        public static readonly DependencyProperty cImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButtonControl),
            new PropertyMetadata(null));
        /// <summary>
        /// Registered under the name Command, with no command by default.
        /// </summary>
        public static readonly DependencyProperty cButtonCommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ImageButtonControl),
            new PropertyMetadata(null));
        /// <summary>
        /// Registered under the name ButtonText, which is the name the property system knows. The
        /// CLR wrapper below is called Text.
        /// </summary>
        public static readonly DependencyProperty cButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(string), typeof(ImageButtonControl),
            new PropertyMetadata(string.Empty));
        /// <summary>
        /// Starts horizontal unless Orientation is set.
        /// </summary>
        public static readonly DependencyProperty cOrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ImageButtonControl),
            new PropertyMetadata(Orientation.Horizontal));
        /// <summary>
        /// This single white brush object is the default for every instance until TextForeground is
        /// set.
        /// </summary>
        public static readonly DependencyProperty cTextForegroundProperty = DependencyProperty.Register("TextForeground", typeof(Brush), typeof(ImageButtonControl),
            new PropertyMetadata(new SolidColorBrush(Colors.White)));

        #region Constructor

        public ImageButtonControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public string Tooltip
        {
            get { return (string)GetValue(cTooltipProperty); }
            set { SetValue(cTooltipProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(cImageSourceProperty); }
            set { SetValue(cImageSourceProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(cButtonCommandProperty); }
            set { SetValue(cButtonCommandProperty, value); }
        }

        /// <summary>
        /// Reads and writes the property registered as ButtonText.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(cButtonTextProperty); }
            set { SetValue(cButtonTextProperty, value); }
        }

        /// <summary>
        /// The property name repeats the type name Orientation, so the type is used here through
        /// that name.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(cOrientationProperty); }
            set { SetValue(cOrientationProperty, value); }
        }

        public Brush TextForeground
        {
            get { return (Brush)GetValue(cTextForegroundProperty); }
            set { SetValue(cTextForegroundProperty, value); }
        }
        #endregion
    }
}
