/*
 * Wraps the native subscription token returned by the notification client, keeping the POS request
 * that created it and recording whether unsubscription was asked for.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Portos.Notifications.Client;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.NotificationModule
{
    internal class ResourceChangedSubscriptionToken : IResourceChangedSubscriptionToken
    {
        private readonly INotificationEventSubscriptionToken token;

        public ResourceChangedSubscriptionToken(ResourceChangedSubscriptionRequest request, INotificationEventSubscriptionToken token)
        {
            this.Request = request ?? throw new ArgumentNullException(nameof(request));
            this.token = token ?? throw new ArgumentNullException(nameof(token));
        }

        public bool IsUnsubscribeRequested { get; private set; }

        public ResourceChangedSubscriptionRequest Request { get; }

        public Task UnsubscribeAsync(CancellationToken cancellationToken)
        {
            // Set before the native call, so it reads true even when that unsubscribe fails or is
            // cancelled.
            this.IsUnsubscribeRequested = true;
            return this.token.UnsubscribeAsync(cancellationToken);
        }
    }
}
