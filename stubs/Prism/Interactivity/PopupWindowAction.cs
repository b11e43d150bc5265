// Stand-in for Prism's PopupWindowAction: shows a raised interaction in a window over the element and calls the interaction back when the window closes.
using System;
using System.Windows;
using System.Windows.Interactivity;
using Prism.Interactivity.InteractionRequest;

namespace Prism.Interactivity
{
    public class PopupWindowAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty WindowContentProperty =
            DependencyProperty.Register(nameof(WindowContent), typeof(FrameworkElement), typeof(PopupWindowAction), new PropertyMetadata(null));

        public static readonly DependencyProperty IsModalProperty =
            DependencyProperty.Register(nameof(IsModal), typeof(bool), typeof(PopupWindowAction), new PropertyMetadata(false));

        public static readonly DependencyProperty WindowStartupLocationProperty =
            DependencyProperty.Register(nameof(WindowStartupLocation), typeof(WindowStartupLocation?), typeof(PopupWindowAction), new PropertyMetadata(null));

        /// <summary>
        /// The view shown in the window; without one the notification's content is shown.
        /// </summary>
        public FrameworkElement WindowContent
        {
            get => (FrameworkElement)GetValue(WindowContentProperty);
            set => SetValue(WindowContentProperty, value);
        }

        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        public WindowStartupLocation? WindowStartupLocation
        {
            get => (WindowStartupLocation?)GetValue(WindowStartupLocationProperty);
            set => SetValue(WindowStartupLocationProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            if (!(parameter is InteractionRequestedEventArgs args))
                return;

            var window = GetWindow(args.Context);

            EventHandler closed = null;
            closed = (sender, e) =>
            {
                window.Closed -= closed;
                window.Content = null;
                args.Callback?.Invoke();
            };
            window.Closed += closed;

            if (IsModal)
                window.ShowDialog();
            else
                window.Show();
        }

        /// <summary>
        /// The window for the notification, owned by the element's window; content that is
        /// interaction-aware, or whose view model is, gets the notification and closes the window
        /// by finishing the interaction.
        /// </summary>
        protected virtual Window GetWindow(INotification notification)
        {
            var window = new Window
            {
                Title = notification.Title,
                DataContext = notification,
                Content = WindowContent ?? notification.Content,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = AssociatedObject == null ? null : Window.GetWindow(AssociatedObject)
            };

            if (WindowStartupLocation.HasValue)
                window.WindowStartupLocation = WindowStartupLocation.Value;

            foreach (var aware in new[] { WindowContent, WindowContent?.DataContext })
            {
                if (aware is IInteractionRequestAware interactionAware)
                {
                    interactionAware.Notification = notification;
                    interactionAware.FinishInteraction = window.Close;
                }
            }

            return window;
        }
    }
}
