// Stand-in for the maker's CyroRex.Common.Wpf.Extensions focus helper.
using System.Windows;
using System.Windows.Input;

namespace CyroRex.Common.Wpf.Extensions
{
    public static class UIElementExtensions
    {
        /// <summary>
        /// Moves the keyboard focus in the direction, from the focused element inside this one, or
        /// from this element when the focus is elsewhere.
        /// </summary>
        public static bool MoveFocus(this UIElement self, FocusNavigationDirection direction)
        {
            var from = Keyboard.FocusedElement is UIElement focused && self.IsAncestorOf(focused)
                ? focused
                : self;

            return from.MoveFocus(new TraversalRequest(direction));
        }
    }
}
