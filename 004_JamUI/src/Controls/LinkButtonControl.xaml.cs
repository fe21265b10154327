/*
 * Declares the bindable properties of a link-style button: an image, a command with its parameter,
 * the link text and a description. Each CLR property only wraps GetValue and SetValue on its
 * registered dependency property.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace Jam.UI.Controls
{
    public partial class LinkButtonControl
    {
        /// <summary>
        /// With no ImageSource set, the link shows no image.
        /// </summary>
        public static readonly DependencyProperty cImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(LinkButtonControl), new PropertyMetadata(null));
        /// <summary>
        /// Registered without metadata, so Command starts as null.
        /// </summary>
        public static readonly DependencyProperty cCommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(LinkButtonControl));
        /// <summary>
        /// Typed as object, so any value can be passed along with the command. It starts as null.
        /// </summary>
        public static readonly DependencyProperty cCommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(LinkButtonControl));
        /// <summary>
        /// Both texts default to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty cLinkTextProperty = DependencyProperty.Register("LinkText", typeof(string), typeof(LinkButtonControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty cLinkDescriptionProperty = DependencyProperty.Register("LinkDescription", typeof(string), typeof(LinkButtonControl), new PropertyMetadata(string.Empty));

        #region Constructor

        public LinkButtonControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(cImageSourceProperty); }
            set { SetValue(cImageSourceProperty, value); }
        }

        /// <summary>
        /// Marks Command as bindable for designers. The dependency property can be bound with or
        /// without this attribute.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public ICommand Command
        {
            get { return (ICommand)GetValue(cCommandProperty); }
            set { SetValue(cCommandProperty, value); }
        }

        public object CommandParameter
        {
            // No cast is needed because the stored value is already object.
            get { return GetValue(cCommandParameterProperty); }
            set { SetValue(cCommandParameterProperty, value); }
        }

        public string LinkText
        {
            get { return (string)GetValue(cLinkTextProperty); }
            set { SetValue(cLinkTextProperty, value); }
        }

        public string LinkDescription
        {
            get { return (string)GetValue(cLinkDescriptionProperty); }
            set { SetValue(cLinkDescriptionProperty, value); }
        }
        #endregion
    }
}
