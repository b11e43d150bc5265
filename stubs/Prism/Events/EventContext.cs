// Stand-in for the maker's additions to Prism.Events: the context a subscriber receives, through which it can stop the event from reaching later subscribers.
namespace Prism.Events
{
    public enum EventHandleStatus
    {
        PassedOnToNextDelegate,
        Handled
    }

    /// <summary>
    /// Cancel when a subscriber marked the event handled.
    /// </summary>
    public enum EventNotificationResult
    {
        Continue,
        Cancel
    }

    public class EventContext
    {
        public EventHandleStatus HandleStatus { get; private set; }

        public void SetHandleStatus(EventHandleStatus status)
        {
            HandleStatus = status;
        }
    }

    public class EventContext<TPayload> : EventContext
    {
        public EventContext(TPayload payload)
        {
            Payload = payload;
        }

        public TPayload Payload { get; }
    }

    /// <summary>
    /// The payload of an application event; an event of this payload is published with the
    /// wrapped value itself.
    /// </summary>
    public class ApplicationEventContext<TContext>
    {
        public ApplicationEventContext(TContext context)
        {
            Context = context;
        }

        public TContext Context { get; }

        public static implicit operator ApplicationEventContext<TContext>(TContext context)
        {
            return new ApplicationEventContext<TContext>(context);
        }
    }
}
