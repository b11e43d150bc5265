/*
 * Puts the caret after the last character each time the TextBox gets focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Common.Behaviors
{
    public class PutCursorAtEndTextBoxBehavior : Behavior<UIElement>
    {
        private TextBox textBox;

        protected override void OnAttached()
        {
            base.OnAttached();
            // For a UIElement that is not a TextBox the cast yields null, no handler is added, and
            // detaching also does nothing.
            textBox = AssociatedObject as TextBox;

            if (textBox == null)
                return;

            textBox.GotFocus += TextBoxGotFocus;
        }

        protected override void OnDetaching()
        {
            if (textBox == null)
                return;

            textBox.GotFocus -= TextBoxGotFocus;
            base.OnDetaching();
        }

        private void TextBoxGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // For Text "12.50" the caret index becomes 5, just after the final "0".
            textBox.CaretIndex = textBox.Text.Length;
        }
    }
}
