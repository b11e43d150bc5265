// Stand-in for Prism's PubSubEvent and PubSubEvent<T>, with the maker's additions: subscribers that take an EventContext, and PublishWithResult.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread, false);

        public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        /// <summary>
        /// Prism throws InvalidOperationException when a UIThread subscription is made on an event
        /// with no SynchronizationContext; this stub accepts it, here and in the EventContext
        /// overloads, and EventBase then calls such a subscriber on the publisher's thread.
        /// </summary>
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action<EventContext> action) => Subscribe(action, ThreadOption.PublisherThread, false);

        public SubscriptionToken Subscribe(Action<EventContext> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action<EventContext> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action<EventContext> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);

        public virtual void Publish() => PublishWithResult();

        public virtual EventNotificationResult PublishWithResult()
        {
            var context = new EventContext();
            return InternalPublish(context, action =>
            {
                if (action is Action plain)
                    plain();
                else
                    ((Action<EventContext>)action)(context);
            });
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread, false);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        /// <summary>
        /// As in the parameterless event, a UIThread subscriber on an event without a context is
        /// not refused here, unlike in Prism.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action<EventContext<TPayload>> action) => Subscribe(action, ThreadOption.PublisherThread, false);

        public SubscriptionToken Subscribe(Action<EventContext<TPayload>> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action<EventContext<TPayload>> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action<EventContext<TPayload>> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);

        public virtual void Publish(TPayload payload) => PublishWithResult(payload);

        public virtual EventNotificationResult PublishWithResult(TPayload payload)
        {
            var context = new EventContext<TPayload>(payload);
            return InternalPublish(context, action =>
            {
                if (action is Action<TPayload> plain)
                    plain(payload);
                else
                    ((Action<EventContext<TPayload>>)action)(context);
            });
        }
    }
}
