// Stand-in for the Portos notification client's messages, subscription request and token.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.Events;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.Notifications.Core;

namespace CyroRex.Portos.Notifications.Client
{
    public class ResourceChangedNotification : Notification<ResourceChangedNotificationPayload>
    {
        public ResourceChangedNotification(ResourceChangedNotificationPayload payload)
            : base(payload)
        {
        }
    }

    /// <summary>Pushed when a licence is activated; nothing activates one, so none is ever pushed.</summary>
    public class LicenceActivatedNotification : Notification<ProductLicence>
    {
        public LicenceActivatedNotification(ProductLicence payload)
            : base(payload)
        {
        }
    }

    public interface INotificationEventSubscriptionToken
    {
        Task UnsubscribeAsync(CancellationToken cancellationToken);
    }

    public class ResourceChangedNotificationEventSubscriptionRequest
    {
        internal ResourceChangedNotificationEventSubscriptionRequest(IReadOnlyDictionary<string, ResourceChangeAction[]> resources)
        {
            Resources = resources;
        }

        /// <summary>The actions subscribed to, by resource name; null actions mean all of them.</summary>
        public IReadOnlyDictionary<string, ResourceChangeAction[]> Resources { get; }

        internal bool Matches(string resourceName, ResourceChangeAction action)
        {
            return Resources.TryGetValue(resourceName, out var actions) && (actions == null || Array.IndexOf(actions, action) >= 0);
        }
    }

    public class ResourceChangedNotificationEventSubscriptionRequestBuilder
    {
        private readonly Dictionary<string, ResourceChangeAction[]> resources = new Dictionary<string, ResourceChangeAction[]>(StringComparer.Ordinal);

        public ResourceChangedNotificationEventSubscriptionRequestBuilder AddResource(string resourceName, ResourceChangeAction[] actions)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ArgumentException("A resource name is required.", nameof(resourceName));

            resources[resourceName] = actions;
            return this;
        }

        public ResourceChangedNotificationEventSubscriptionRequest Build()
        {
            return new ResourceChangedNotificationEventSubscriptionRequest(new Dictionary<string, ResourceChangeAction[]>(resources));
        }
    }
}
