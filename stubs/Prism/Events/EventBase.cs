// Stand-in for Prism's EventBase and SubscriptionToken: the subscriber list of an event, with weakly held subscribers and thread options.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// Where UIThread subscribers are called; with none they run on the publisher's thread.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            var subscription = new Subscription(action, threadOption, keepSubscriberReferenceAlive, new SubscriptionToken(Unsubscribe));
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        /// <summary>
        /// Calls the subscribers in the order they subscribed, until one of them marks the
        /// context handled; subscribers whose target was collected are dropped on the way.
        /// </summary>
        protected EventNotificationResult InternalPublish(EventContext context, Action<Delegate> invoke)
        {
            var live = new List<(Subscription Subscription, Delegate Action)>();
            lock (subscriptions)
            {
                foreach (var subscription in subscriptions.ToArray())
                {
                    var action = subscription.GetAction();
                    if (action == null)
                        subscriptions.Remove(subscription);
                    else
                        live.Add((subscription, action));
                }
            }

            foreach (var (subscription, action) in live)
            {
                if (subscription.ThreadOption == ThreadOption.UIThread && SynchronizationContext != null)
                {
                    SynchronizationContext.Post(_ => invoke(action), null);
                }
                else
                {
                    invoke(action);
                }

                if (context.HandleStatus == EventHandleStatus.Handled)
                    return EventNotificationResult.Cancel;
            }

            return EventNotificationResult.Continue;
        }

        private sealed class Subscription
        {
            private readonly Delegate action;
            private readonly WeakReference target;
            private readonly MethodInfo method;
            private readonly Type delegateType;

            public Subscription(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, SubscriptionToken token)
            {
                ThreadOption = threadOption;
                Token = token;

                // A subscriber not kept alive is held through a weak reference to its target, so
                // subscribing does not keep it from being collected.
                if (keepSubscriberReferenceAlive || action.Target == null)
                {
                    this.action = action;
                }
                else
                {
                    target = new WeakReference(action.Target);
                    method = action.Method;
                    delegateType = action.GetType();
                }
            }

            public ThreadOption ThreadOption { get; }

            public SubscriptionToken Token { get; }

            public Delegate GetAction()
            {
                if (action != null)
                    return action;

                var liveTarget = target.Target;
                return liveTarget == null ? null : Delegate.CreateDelegate(delegateType, liveTarget, method);
            }
        }
    }

    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            this.unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            unsubscribe?.Invoke(this);
            unsubscribe = null;
        }
    }
}
