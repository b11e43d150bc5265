/*
 * Describes a subscription to changes of one named resource, with an optional filter of actions.
 * The generic request adds the typed handler. The extension hands that request and its own handler
 * to a notification client, so the handler is given only once.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.Data;
    using CyroRex.mPOS.Core.Events;

    /// <summary>
    /// Which resource to be told about, and of which actions; no actions means all of them.
    /// </summary>
    public class ResourceChangedSubscriptionRequest
    {
        public ResourceChangedSubscriptionRequest(string resourceName, IEnumerable<ResourceChangeAction> actions = null)
        {
            ResourceName = resourceName ?? throw new ArgumentNullException(nameof(resourceName));
            // Stored as passed, so a lazy sequence is enumerated again each time Actions is read.
            Actions = actions;
        }

        public string ResourceName { get; }

        public IEnumerable<ResourceChangeAction> Actions { get; }
    }

    /// <summary>
    /// A request that also carries the handler its notifications go to.
    /// </summary>
    public class ResourceChangedSubscriptionRequest<TModel> : ResourceChangedSubscriptionRequest
        where TModel : class, IModel<string>
    {
        public ResourceChangedSubscriptionRequest(string resourceName, ResourceChangedHandler<TModel> handler, IEnumerable<ResourceChangeAction> actions = null)
            : base(resourceName, actions)
        {
            // A request cannot exist without a handler, so Handler is never null when it is
            // subscribed.
            Handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        public ResourceChangedHandler<TModel> Handler { get; }
    }

    public static class IResourceNotificationClientExtensions
    {
        /// <summary>
        /// Subscribes the request's own handler.
        /// </summary>
        public static Task<IResourceChangedSubscriptionToken> SubscribeResourceChangedAsync<TModel>(
            this IResourceNotificationClient self, ResourceChangedSubscriptionRequest<TModel> request, CancellationToken cancellationToken)
            where TModel : class, IModel<string>
        {
            // Checked first, because the call below reads request.Handler.
            if (request is null)
                throw new ArgumentNullException(nameof(request));

            // The request goes in as its base type. With NoOpResourceNotificationClient the
            // resulting token is null.
            return self.SubscribeAsync(request, request.Handler, cancellationToken);
        }
    }
}
