// Stand-in for System.Windows.Interactivity's TriggerBase and EventTrigger: run a list of actions when an event of the element, or of a source object, is raised.
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    [ContentProperty(nameof(Actions))]
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private DependencyObject associatedObject;

        protected TriggerBase()
        {
            Actions = new TriggerActionCollection();
        }

        public TriggerActionCollection Actions { get; }

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            // Attaching again, even to another element, just replaces the element here, where the
            // library throws InvalidOperationException instead.
            associatedObject = dependencyObject;
            Actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            Actions.Detach();
            associatedObject = null;
        }

        protected void InvokeActions(object parameter)
        {
            // Every action runs here, unlike System.Windows.Interactivity, whose InvokeActions
            // first raises PreviewInvoke and runs no action when a handler cancels it; this stub
            // has no PreviewInvoke.
            foreach (var action in Actions)
                action.CallInvoke(parameter);
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register(nameof(EventName), typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded", OnSourceChanged));

        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register(nameof(SourceObject), typeof(object), typeof(EventTrigger), new PropertyMetadata(null, OnSourceChanged));

        private object hookedSource;
        private EventInfo hookedEvent;
        private Delegate handler;

        public EventTrigger()
        {
        }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        /// <summary>
        /// The object whose event fires the trigger; the element the trigger is attached to when
        /// none is set.
        /// </summary>
        public object SourceObject
        {
            get => GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        protected virtual string GetEventName() => EventName;

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Hook();
        }

        protected override void OnDetaching()
        {
            Unhook();
            base.OnDetaching();
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            trigger.Unhook();
            trigger.Hook();
        }

        private void Hook()
        {
            var source = SourceObject ?? AssociatedObject;
            var eventInfo = source?.GetType().GetEvent(GetEventName() ?? string.Empty);
            // An event name the source lacks leaves the trigger silently unhooked here, unlike
            // System.Windows.Interactivity, which throws ArgumentException when the source was
            // given through SourceObject.
            if (eventInfo == null)
                return;

            var onEvent = typeof(EventTrigger).GetMethod(nameof(HandleEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, onEvent);
            eventInfo.AddEventHandler(source, handler);
            hookedSource = source;
            hookedEvent = eventInfo;
        }

        private void Unhook()
        {
            hookedEvent?.RemoveEventHandler(hookedSource, handler);
            hookedSource = null;
            hookedEvent = null;
            handler = null;
        }

        private void HandleEvent(object sender, EventArgs eventArgs)
        {
            OnEvent(eventArgs);
        }
    }
}
