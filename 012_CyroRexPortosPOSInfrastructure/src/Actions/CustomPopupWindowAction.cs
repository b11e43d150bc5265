/*
 * Shows popups as borderless, transparent windows owned by the window that hosts the action's
 * element and sized to cover it. The base class here resolves to the PopupWindowAction in this
 * same namespace, so its resize mode, window state and startup location are applied before these
 * overrides.
 */
using Prism.Interactivity.InteractionRequest;
using System.Windows;

namespace CyroRex.Portos.POS.Infrastructure.Actions
{
    public sealed class CustomPopupWindowAction : PopupWindowAction
    {
        protected override void Invoke(object parameter)
        {
            base.Invoke(parameter);
        }

        protected override Window GetWindow(INotification notification)
        {
            var popup = base.GetWindow(notification);
            var owner = Window.GetWindow(AssociatedObject);

            popup.Owner = owner;
            // WPF only allows AllowsTransparency on a window whose style is None, so the style
            // must stay None for the transparency set below.
            popup.WindowStyle = WindowStyle.None;
            // Manual sizing stops the content size from overriding the explicit Height and Width
            // taken from the owner.
            popup.SizeToContent = SizeToContent.Manual;
            popup.Height = owner.ActualHeight;
            popup.Width = owner.ActualWidth;
            popup.Background = System.Windows.Media.Brushes.Transparent;
            popup.AllowsTransparency = true;

            return popup;
        }
    }
}
