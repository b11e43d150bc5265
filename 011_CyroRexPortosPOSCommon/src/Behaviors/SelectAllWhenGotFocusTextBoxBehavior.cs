/*
 * Selects the whole text of a TextBox each time it gets focus, so typing replaces the previous
 * value rather than adding to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace CyroRex.Portos.POS.Common.Behaviors
{
    public class SelectAllWhenGotFocusTextBoxBehavior : Behavior<TextBox>
    {
        //========================================================================================================================================

        private TextBox textBox;

        //========================================================================================================================================

        protected override void OnAttached()
        {
            base.OnAttached();
            textBox = AssociatedObject;

            if (textBox == null)
                return;

            textBox.GotFocus += TextBox_GotFocus;
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            textBox.SelectAll();
        }

        protected override void OnDetaching()
        {
            if (textBox == null)
                return;

            // Unhooking here drops the TextBox's reference to this behavior, so a removed behavior
            // stops selecting text.
            textBox.GotFocus -= TextBox_GotFocus;
            base.OnDetaching();
        }
    }
}
