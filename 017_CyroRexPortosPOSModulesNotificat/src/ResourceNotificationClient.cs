/*
 * Bridges the notification client to the POS: it mirrors the client's connection state into
 * IsConnected, logs client errors, and republishes each state change on the Prism event aggregator
 * as NotificationConnectionStateChanged in POS state terms. SubscribeAsync, under an async lock,
 * connects, builds a native resource request, and wraps the typed handler in a
 * ResourceChangedNotificationHandlerInvoker whose Invoke becomes the native callback; the returned
 * token pairs the request with the native token.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.Events;
using CyroRex.Portos.Notifications;
using CyroRex.Portos.Notifications.Client;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.NotificationModule.Extensions;
using Nito.AsyncEx;
using Prism.Events;

namespace CyroRex.Portos.POS.Modules.NotificationModule
{
    internal sealed class ResourceNotificationClient : IResourceNotificationClient
    {
        private bool isConnected;

        private readonly IEventAggregator eventAggregator;
        private readonly PortosNotificationClient notificationClient;
        private readonly AsyncLock subscribeLock;
        private readonly ILogger logger;

        public ResourceNotificationClient(ILoggerFactory loggerFactory, IEventAggregator eventAggregator, PortosNotificationClient notificationClient)
        {
            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            this.logger = loggerFactory.CreateLogger<ResourceNotificationClient>();

            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.notificationClient = notificationClient ?? throw new ArgumentNullException(nameof(notificationClient));
            this.subscribeLock = new AsyncLock();

            this.notificationClient.ConnectionStateChanged += this.NotificationClientConnectionStateChanged;
            this.notificationClient.Error += this.NotificationClient_Error;
            // Seeds IsConnected from the client's current state after hooking the event, so an
            // already connected client starts as true; no listener can be attached yet, so nothing
            // is raised.
            this.SetIsConnected(this.notificationClient.ConnectionState);
        }

        public bool IsConnected
        {
            get => this.isConnected;
            private set
            {
                // Raises IsConnectedChanged only on an actual change, so moving between states
                // that all map to false raises nothing.
                if (value != this.isConnected)
                {
                    this.isConnected = value;
                    this.IsConnectedChanged?.Invoke(value);
                }
            }
        }

        public event Action<bool> IsConnectedChanged;

        private void NotificationClientConnectionStateChanged(CyroRex.Portos.Notifications.Client.ConnectionStateChange e)
        {
            var oldState = e.OldState;
            var newState = e.NewState;

            this.SetIsConnected(newState);

            this.logger.LogInformation("Notification connection state changed from {oldState} to {newState}", oldState, newState);

            // ToPosConnectionState throws on an unmapped state, which would stop the publish after
            // IsConnected and the log have already been updated.
            this.eventAggregator
                .GetEvent<NotificationConnectionStateChanged>()
                .Publish(new Infrastructure.Services.ConnectionStateChange(newState.ToPosConnectionState(), oldState.ToPosConnectionState()));
        }

        private void SetIsConnected(CyroRex.Portos.Notifications.Client.ConnectionState newState)
        {
            // Only Connected maps to true; Connecting, Suspended and the other states count as not
            // connected.
            this.IsConnected = newState == CyroRex.Portos.Notifications.Client.ConnectionState.Connected;
        }

        private void NotificationClient_Error(Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            this.logger.LogError(ex, "Error event raised by notification client.");
        }

        async Task<IResourceChangedSubscriptionToken> IResourceNotificationClient.SubscribeAsync<TModel>(ResourceChangedSubscriptionRequest request, ResourceChangedHandler<TModel> handler, CancellationToken cancellationToken)
        {
            // The lock serializes subscribe calls, so concurrent callers connect and subscribe one
            // at a time; the cancellation token also applies to waiting for the lock.
            using (await this.subscribeLock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                await this.notificationClient.ConnectAsync(cancellationToken).ConfigureAwait(false);

                // A null action list stays null and is passed as such to AddResource.
                var actions = request.Actions?.ToArray();
                var nativeRequest = new ResourceChangedNotificationEventSubscriptionRequestBuilder()
                    .AddResource(request.ResourceName, actions)
                    .Build();
                var invoker = new ResourceChangedNotificationHandlerInvoker<TModel>(handler);
                INotificationEventSubscriptionToken token = await this.notificationClient.SubscribeResourceChangedAsync<TModel>(nativeRequest, invoker.Invoke, cancellationToken).ConfigureAwait(false);

                var result = new ResourceChangedSubscriptionToken(request, token);
                return result;
            }
        }
    }
}
