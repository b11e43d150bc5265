/*
 * Lets a TextBox run its own KeyBindings while it has keyboard focus. On PreviewKeyDown it looks
 * in the box's InputBindings for a KeyBinding whose key and modifiers both match exactly. If it
 * finds one, it marks the key handled and runs the command only when CanExecute allows.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Common.Behaviors
{
    public class ExecuteKeyBindingsBehavior : Behavior<TextBox>
    {
        private TextBox textBox;

        protected override void OnAttached()
        {
            base.OnAttached();
            textBox = AssociatedObject;

            if (textBox == null)
            {
                return;
            }

            textBox.PreviewKeyDown += textBox_PreviewKeyDown;
        }

        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var correspondingKeyBinding = ((UIElement)sender).InputBindings.OfType<KeyBinding>().FirstOrDefault(kb => kb.Key == e.Key && kb.Modifiers == e.KeyboardDevice.Modifiers);
            if (correspondingKeyBinding != null)
            {
                // Handled is set even when CanExecute returns false, so a bound key such as Ctrl+S
                // is swallowed rather than reaching the TextBox's own key handling.
                e.Handled = true;
                if (correspondingKeyBinding.Command.CanExecute(correspondingKeyBinding.CommandParameter))
                    correspondingKeyBinding.Command.Execute(correspondingKeyBinding.CommandParameter);
            }
        }

        protected override void OnDetaching()
        {
            if (textBox == null)
            {
                return;
            }

            textBox.PreviewKeyDown -= textBox_PreviewKeyDown;
            base.OnDetaching();
        }
    }
}
