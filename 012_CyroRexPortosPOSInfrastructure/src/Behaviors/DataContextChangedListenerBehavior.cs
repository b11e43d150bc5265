/*
 * Listens for data context changes on its element while attached and exposes a bindable Trigger
 * property that references an InteractionRequestBehavior. The handler is added in OnAttached and
 * removed in OnDetaching, so it runs only while the behavior is attached.
 */
using CyroRex.Portos.POS.Infrastructure.Actions;
using System.Windows;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Infrastructure.Behaviors
{
    public class DataContextChangedListenerBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Trigger is a dependency property, so it can be set from XAML or through a binding.
        /// </summary>
        public static readonly DependencyProperty TriggerProperty =
            DependencyProperty.Register(nameof(Trigger), typeof(InteractionRequestBehavior), typeof(DataContextChangedListenerBehavior), new PropertyMetadata(null, OnTriggerCallback));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnAssociatedObjectDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DataContextChanged -= OnAssociatedObjectDataContextChanged;
        }

        /// <summary>
        /// Reads both the previous and the new data context from the event args, and reads Trigger
        /// at the moment of each change rather than when the behavior was attached.
        /// </summary>
        private void OnAssociatedObjectDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = e.OldValue;
            var newValue = e.NewValue;
            var trigger = Trigger;

            new System.Windows.Interactivity.EventTrigger("Raised");
        }
        
        private static void OnTriggerCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public InteractionRequestBehavior Trigger
        {
            get => (InteractionRequestBehavior)GetValue(TriggerProperty);
            set => SetValue(TriggerProperty, value);
        }
    }
}
