/*
 * Acts when a Selector gets focus, gets keyboard focus or changes visibility. If nothing is
 * selected it selects the first item, then moves keyboard focus onto the container of the selected
 * item. Mouse, touch and stylus presses set a flag in their tunnelling preview phase and clear it
 * in the bubbling phase; while the flag is set the adjustment is skipped, so a pointer click is
 * not redirected. All handlers share the list field and that flag, and OnDetaching removes the
 * same fifteen handlers that OnAttached adds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Common.Behaviors
{
    public class SelectDefaultItemWhenGotFocusSelectorBehavior : Behavior<Selector>
    {
        //========================================================================================================================================

        private Selector list;
        /// <summary>
        /// Set by each Preview pointer event and cleared by the matching bubbling event, so it is
        /// true while one pointer event is being routed through the list.
        /// </summary>
        private bool isDirectManipulationInProgress = false;

        //========================================================================================================================================

        protected override void OnAttached()
        {
            base.OnAttached();
            list = AssociatedObject;

            if (list != null)
            {
                list.GotFocus += listBox_GotFocus;
                list.IsVisibleChanged += list_IsVisibleChanged;
                list.GotKeyboardFocus += list_GotKeyboardFocus;
                list.PreviewMouseUp += OnDirectManipulationStarted;
                list.PreviewMouseDown += OnDirectManipulationStarted;
                list.PreviewTouchUp += OnDirectManipulationStarted;
                list.PreviewTouchDown += OnDirectManipulationStarted;
                list.PreviewStylusUp += OnDirectManipulationStarted;
                list.PreviewStylusDown += OnDirectManipulationStarted;
                list.MouseUp += OnDirectManipulationEnded;
                list.MouseDown += OnDirectManipulationEnded;
                list.TouchUp += OnDirectManipulationEnded;
                list.TouchDown += OnDirectManipulationEnded;
                list.StylusUp += OnDirectManipulationEnded;
                list.StylusDown += OnDirectManipulationEnded;
            }
        }

        private void OnDirectManipulationStarted(object sender, InputEventArgs e)
        {
            isDirectManipulationInProgress = true;
        }

        private void OnDirectManipulationEnded(object sender, InputEventArgs e)
        {
            isDirectManipulationInProgress = false;
        }

        private void listBox_GotFocus(object sender, RoutedEventArgs e)
        {
            FocusSelectedItem();
        }

        private void list_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FocusSelectedItem();
        }

        private void list_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            FocusSelectedItem();
        }

        private void FocusSelectedItem()
        {
            if (isDirectManipulationInProgress)
            {
                // temporarily blocking manipulation with lists since it jumps all around without actually selecting the item for which you clicked on
                return;
            }

            // IsVisibleChanged also lands here, so this check limits the work to when the list or
            // one of its items has keyboard focus; becoming visible without focus does nothing.
            if (list.IsFocused || list.IsKeyboardFocusWithin)
            {
                // SelectedIndex -1 means no selection; with items present the first one is chosen,
                // while an empty list keeps -1 and has no container to focus.
                if (list.SelectedIndex == -1 && list.Items.Count > 0)
                    list.SelectedIndex = 0;

                var selectedItem = list.SelectedItem;
                // UpdateLayout is forced so the selected item's container exists, since
                // ContainerFromItem returns null for an item whose container has not been
                // generated yet, for example right after the list became visible.
                list.UpdateLayout();
                var container = list.ItemContainerGenerator.ContainerFromItem(selectedItem) as UIElement;

                if (container != null)
                    container.Focus();
            }
        }

        protected override void OnDetaching()
        {
            if (list != null)
            {
                list.GotFocus -= listBox_GotFocus;
                list.IsVisibleChanged -= list_IsVisibleChanged;
                list.GotKeyboardFocus -= list_GotKeyboardFocus;
                list.PreviewMouseUp -= OnDirectManipulationStarted;
                list.PreviewMouseDown -= OnDirectManipulationStarted;
                list.PreviewTouchUp -= OnDirectManipulationStarted;
                list.PreviewTouchDown -= OnDirectManipulationStarted;
                list.PreviewStylusUp -= OnDirectManipulationStarted;
                list.PreviewStylusDown -= OnDirectManipulationStarted;
                list.MouseUp -= OnDirectManipulationEnded;
                list.MouseDown -= OnDirectManipulationEnded;
                list.TouchUp -= OnDirectManipulationEnded;
                list.TouchDown -= OnDirectManipulationEnded;
                list.StylusUp -= OnDirectManipulationEnded;
                list.StylusDown -= OnDirectManipulationEnded;
            }

            base.OnDetaching();
        }
    }
}
