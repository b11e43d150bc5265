/*
 * Gives focus to an element as soon as it becomes visible or enabled, but only if it is then
 * enabled, visible and focusable all at once. Both property-change handlers lead to one check that
 * reacts only to a false-to-true change. The focus call itself is virtual, so a subclass can
 * replace how focus is taken.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Common.Behaviors
{
    public class FocusWhenIsEnabledAndIsVisibleBehavior : Behavior<UIElement>
    {
        //========================================================================================================================================

        private UIElement element;

        //========================================================================================================================================

        protected override void OnAttached()
        {
            base.OnAttached();
            // The cast to FrameworkElement means a UIElement that is not a FrameworkElement gets
            // no handlers, and the behavior does nothing for it.
            element = AssociatedObject as FrameworkElement;

            if (element == null)
                return;

            element.IsVisibleChanged += Element_IsVisibleChanged;
            element.IsEnabledChanged += Element_IsEnabledChanged;
        }

        protected override void OnDetaching()
        {
            if (element == null)
                return;

            element.IsVisibleChanged -= Element_IsVisibleChanged;
            element.IsEnabledChanged -= Element_IsEnabledChanged;
            base.OnDetaching();
        }

        private void Element_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TrySetFocusOnTruthyPropertyValueChange(e);
        }

        private void Element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TrySetFocusOnTruthyPropertyValueChange(e);
        }

        private void TrySetFocusOnTruthyPropertyValueChange(DependencyPropertyChangedEventArgs e)
        {
            // Both properties are bool, so the casts hold; a true-to-false change, such as the
            // element being hidden, is ignored.
            if ((bool)e.OldValue == false && (bool)e.NewValue == true)
            {
                if (element.IsEnabled && element.IsVisible && element.Focusable)
                {
                    try
                    {
                        // Any exception thrown while focusing is caught and dropped, so it does
                        // not escape the property-change notification.
                        ExecuteElementFocus(element);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        protected virtual void ExecuteElementFocus(UIElement element)
        {
            element?.Focus();
        }
    }
}
