using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Jam.UI.AttachedProperties
{
    /// <summary>
    /// Runs Command with a null parameter when Return is pressed in the element.
    /// </summary>
    internal class EnterKeyCommandBehavior : Behavior<UIElement>
    {
        private readonly UIElement m_UIElement;

        public ICommand Command
        {
            get;
            set;
        }

        public EnterKeyCommandBehavior(UIElement pUIElement)
        {
            m_UIElement = pUIElement;
            // Subscribes in the constructor rather than on attach, so the key hook is active from
            // construction.
            m_UIElement.PreviewKeyDown += OnPreviewKeyDown;
        }

        private void OnPreviewKeyDown(object pSender, KeyEventArgs pKeyEventArgs)
        {
            // Key.Return and Key.Enter share a value. Handled is not set, so the element still
            // receives the key. A cleared command does nothing.
            if(pKeyEventArgs.Key == Key.Return)
            {
                if (Command != null && Command.CanExecute(null))
                {
                    Command.Execute(null);
                }
            }
        }
    }
}
