/*
 * Lets XAML attach a command that runs when Enter is pressed on any UIElement. Setting the Command
 * attached property finds or creates the element's EnterKeyCommandBehavior among its Interaction
 * behaviours and hands it the new command. Repeated sets therefore reuse one behaviour instead of
 * stacking handlers. The properties are registered in the static constructor, which runs before
 * any accessor can use them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Jam.UI.AttachedProperties
{
    public static class EnterKey
    {
        public static readonly DependencyProperty cCommandProperty;
        public static readonly DependencyProperty cEnterKeyCommandBehavior;

        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static ICommand GetCommand(UIElement pUIElement)
        {
            return pUIElement.GetValue(cCommandProperty) as ICommand;
        }

        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static void SetCommand(UIElement pUIElement, ICommand pValue)
        {
            pUIElement.SetValue(cCommandProperty, pValue);
        }

        public static void OnCommandChanged(DependencyObject pDependencyObject, DependencyPropertyChangedEventArgs pEvent)
        {
            var uiElement = pDependencyObject as UIElement;
            BehaviorCollection behaviors;

            if (uiElement == null)
                return;

            behaviors = Interaction.GetBehaviors(uiElement);
            
            EnterKeyCommandBehavior enterKeyCommandBehavior = null;
            // ReSharper disable PossibleNullReferenceException
            if (behaviors.Any(b => b is EnterKeyCommandBehavior))
                enterKeyCommandBehavior = behaviors.Single(b => b is EnterKeyCommandBehavior) as EnterKeyCommandBehavior;
            // ReSharper restore PossibleNullReferenceException

            if (enterKeyCommandBehavior == null)
            {
                // The behaviour subscribes to PreviewKeyDown in its own constructor, so it listens
                // from this point on.
                enterKeyCommandBehavior = new EnterKeyCommandBehavior(uiElement);
                Interaction.GetBehaviors(uiElement).Add(enterKeyCommandBehavior);
            }

            // A null or non-command value is stored as null, and the behaviour stays attached and
            // ignores Enter.
            enterKeyCommandBehavior.Command = pEvent.NewValue as ICommand;
        }

        static EnterKey()
        {
            cCommandProperty = DependencyProperty.RegisterAttached(
                                    "Command",
                                    typeof(ICommand),
                                    typeof(EnterKey),
                                    new FrameworkPropertyMetadata(OnCommandChanged));

            cEnterKeyCommandBehavior = DependencyProperty.RegisterAttached(
                    "EnterKeyCommandBehavior",
                    typeof(EnterKeyCommandBehavior),
                    typeof(EnterKey));
        }
    }
}
