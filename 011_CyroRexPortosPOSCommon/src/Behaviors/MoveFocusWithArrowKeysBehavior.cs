/*
 * Lets the Up and Down arrow keys move keyboard focus to the next element in that direction. It
 * does this in PreviewKeyDown of the element the behavior is attached to, and only when that
 * element is a FrameworkElement.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Common.Behaviors
{
    public class MoveFocusWithArrowKeysBehavior : Behavior<UIElement>
    {
        //========================================================================================================================================

        private UIElement element;

        //========================================================================================================================================

        protected override void OnAttached()
        {
            base.OnAttached();
            element = AssociatedObject as FrameworkElement;

            if (element == null)
                return;

            element.PreviewKeyDown += OnPreviewKeyDown;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    // Handled takes MoveFocus's result, so when no element can take focus above,
                    // the key stays unhandled and the focused control can still use it.
                    e.Handled = element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    break;

                case Key.Down:
                    e.Handled = element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    break;
            }
        }

        protected override void OnDetaching()
        {
            if (element == null)
                return;

            element.PreviewKeyDown -= OnPreviewKeyDown;
            base.OnDetaching();
        }
    }
}
