/*
 * Runs the base ExecuteElementFocus, then selects all text when the element is a TextBoxBase; any
 * other element gets only the base step.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CyroRex.Portos.POS.Common.Behaviors
{
    public class FocusAndSelectAllWhenIsEnabledAndIsVisibleBehavior : FocusWhenIsEnabledAndIsVisibleBehavior
    {
        protected override void ExecuteElementFocus(UIElement element)
        {
            base.ExecuteElementFocus(element);

            (element as TextBoxBase)?.SelectAll();
        }
    }
}
