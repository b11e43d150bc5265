// Stand-in for Prism's event aggregator: one shared instance of each event type, handed the UI thread's synchronization context.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        /// <summary>
        /// The aggregator is created on the UI thread, so the context seen here is the one that
        /// UIThread subscribers are called on.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existingEvent))
                {
                    existingEvent = new TEventType { SynchronizationContext = synchronizationContext };
                    events[typeof(TEventType)] = existingEvent;
                }

                return (TEventType)existingEvent;
            }
        }
    }

    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }
}
