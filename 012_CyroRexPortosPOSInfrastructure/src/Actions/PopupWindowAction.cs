/*
 * Extends Prism's popup window action with optional ResizeMode and WindowState settings, which it
 * applies, along with the inherited startup location, to each window the base creates. Inside this
 * namespace the unqualified name PopupWindowAction resolves to this class, so
 * CustomPopupWindowAction builds on it.
 */
using Prism.Interactivity.InteractionRequest;
using System.Windows;

namespace CyroRex.Portos.POS.Infrastructure.Actions
{
    public class PopupWindowAction : Prism.Interactivity.PopupWindowAction
    {
        public static readonly DependencyProperty ResizeModeProperty =
            DependencyProperty.Register(nameof(ResizeMode), typeof(ResizeMode?), typeof(PopupWindowAction));

        public static readonly DependencyProperty WindowStateProperty =
            DependencyProperty.Register(nameof(WindowState), typeof(WindowState?), typeof(PopupWindowAction));

        public ResizeMode? ResizeMode
        {
            get => (ResizeMode?)GetValue(ResizeModeProperty);
            set => SetValue(ResizeModeProperty, value);
        }

        public WindowState? WindowState
        {
            get => (WindowState?)GetValue(WindowStateProperty);
            set => SetValue(WindowStateProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            base.Invoke(parameter);
        }

        protected override Window GetWindow(INotification notification)
        {
            var window = base.GetWindow(notification);

            // Each nullable setting is copied only when it has a value, so an unset property
            // leaves the window's default in place.
            if (ResizeMode.HasValue)
            {
                window.ResizeMode = ResizeMode.Value;
            }

            if (WindowState.HasValue)
            {
                window.WindowState = WindowState.Value;
            }

            if (WindowStartupLocation.HasValue)
            {
                window.WindowStartupLocation = WindowStartupLocation.Value;
            }

            return window;
        }
    }
}
