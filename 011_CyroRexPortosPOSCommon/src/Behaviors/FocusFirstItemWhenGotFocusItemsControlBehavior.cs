/*
 * When the ItemsControl itself has focus, sets the first TextBox found in the visual tree of item
 * 0's container as the focused element. The check runs on GotFocus and on every LayoutUpdated, so
 * it is retried after containers are generated later. Both handlers share the element field that
 * OnAttached sets and OnDetaching unhooks.
 */
using System.Windows;
using CyroRex.Portos.POS.Common.Helpers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Common.Behaviors
{
    public class FocusFirstItemWhenGotFocusItemsControlBehavior : Behavior<ItemsControl>
    {
        //========================================================================================================================================

        private ItemsControl element;

        //========================================================================================================================================

        protected override void OnAttached()
        {
            base.OnAttached();
            element = AssociatedObject;

            if (element == null)
                return;

            element.GotFocus += element_GotFocus;
            element.LayoutUpdated += Element_LayoutUpdated;
        }

        protected override void OnDetaching()
        {
            if (element == null)
                return;

            element.GotFocus -= element_GotFocus;
            element.LayoutUpdated -= Element_LayoutUpdated;
            base.OnDetaching();
        }

        private void Element_LayoutUpdated(object sender, System.EventArgs e)
        {
            FocusFirstItem();
        }

        private void element_GotFocus(object sender, RoutedEventArgs e)
        {
            FocusFirstItem();
        }

        private void FocusFirstItem()
        {
            // Only the control itself being focused counts, so once the TextBox inside holds focus
            // IsFocused is false and later layout passes do nothing.
            if (element.IsFocused)
            {
                // ContainerFromIndex(0) yields null when there are no items or the first container
                // has not been generated yet, so tb can be null here.
                var tb = VisualTreeHelperEx.TryFindVisualChild<TextBox>(element.ItemContainerGenerator.ContainerFromIndex(0));

                if (tb != null)
                {
                    FocusManager.SetFocusedElement(element, tb);
                }
            }
        }
    }
}
