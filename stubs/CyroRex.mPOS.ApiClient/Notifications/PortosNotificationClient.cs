// Stand-in for the Portos notification client: a connection to the in-memory server's push of resource changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.ApiClient.Server;
using CyroRex.mPOS.Core.Events;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.Notifications.Core;

namespace CyroRex.Portos.Notifications.Client
{
    public class PortosNotificationClient
    {
        private readonly NotificationsOptions options;
        private readonly PortosServer server;
        private readonly object sync = new object();
        private readonly List<Subscription> subscriptions = new List<Subscription>();
        private ConnectionState connectionState;

        internal PortosNotificationClient(NotificationsOptions options, PortosServer server)
        {
            this.options = options;
            this.server = server;
        }

        public event Action<ConnectionStateChange> ConnectionStateChanged;

        public event Action<Exception> Error;

        public bool Enabled => options.Enabled;

        public ConnectionState ConnectionState => connectionState;

        /// <summary>
        /// Opens the connection with the access token the options provide; the server accepts
        /// only the token of a signed-in session.
        /// </summary>
        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!Enabled)
                throw new InvalidOperationException("Notifications are disabled.");
            if (!TryChangeState(ConnectionState.Disconnected, ConnectionState.Connecting))
                return;

            try
            {
                var provider = options.Transport.Default.AccessTokenProvider;
                var accessToken = provider == null ? null : await provider().ConfigureAwait(false);
                if (!server.Connect(this, accessToken))
                    throw new UnauthorizedAccessException("The notification server refused the access token.");
            }
            catch (Exception e)
            {
                TryChangeState(ConnectionState.Connecting, ConnectionState.Disconnected);
                Error?.Invoke(e);
                throw;
            }
            TryChangeState(ConnectionState.Connecting, ConnectionState.Connected);
        }

        /// <summary>Closes the connection; its subscriptions end with it.</summary>
        public Task DisconnectAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (TryChangeState(ConnectionState.Connected, ConnectionState.Disconnecting))
            {
                server.Disconnect(this);
                lock (sync)
                    subscriptions.Clear();
                TryChangeState(ConnectionState.Disconnecting, ConnectionState.Disconnected);
            }
            return Task.CompletedTask;
        }

        public Task<INotificationEventSubscriptionToken> SubscribeResourceChangedAsync<TModel>(ResourceChangedNotificationEventSubscriptionRequest request, Action<ResourceChangedNotification> handler, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            return Subscribe(new Subscription(this, (name, action, user, resource) =>
            {
                if (request.Matches(name, action))
                    handler(new ResourceChangedNotification(new ResourceChangedNotificationPayload(name, user, action, new List<TModel> { ToModel<TModel>(resource) })));
            }), cancellationToken);
        }

        /// <summary>Subscribes to licence activations; the server activates no licence, so the handler is never called.</summary>
        public Task<INotificationEventSubscriptionToken> SubscribeLicenceActivatedAsync(Action<LicenceActivatedNotification> handler, CancellationToken cancellationToken)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            return Subscribe(new Subscription(this, (name, action, user, resource) => { }), cancellationToken);
        }

        /// <summary>Hands a change the server pushed to each subscription; a handler's failure is raised as an error.</summary>
        internal void Receive(string resourceName, ResourceChangeAction action, UserIdentity user, object resource)
        {
            Subscription[] current;
            lock (sync)
                current = subscriptions.ToArray();

            foreach (var subscription in current)
            {
                try
                {
                    subscription.Deliver(resourceName, action, user, resource);
                }
                catch (Exception e)
                {
                    Error?.Invoke(e);
                }
            }
        }

        /// <summary>The pushed DTO as the subscriber's model: the DTO's own model, or the DTO itself.</summary>
        private static TModel ToModel<TModel>(object dto)
        {
            return dto is TModel model ? model : (TModel)dto.GetType().GetMethod("ToModel", Type.EmptyTypes).Invoke(dto, null);
        }

        private Task<INotificationEventSubscriptionToken> Subscribe(Subscription subscription, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            lock (sync)
            {
                if (connectionState != ConnectionState.Connected)
                    throw new InvalidOperationException("The notification client is not connected.");
                subscriptions.Add(subscription);
            }
            return Task.FromResult<INotificationEventSubscriptionToken>(subscription);
        }

        private bool TryChangeState(ConnectionState from, ConnectionState to)
        {
            lock (sync)
            {
                if (connectionState != from)
                    return false;
                connectionState = to;
            }
            ConnectionStateChanged?.Invoke(new ConnectionStateChange(from, to));
            return true;
        }

        private sealed class Subscription : INotificationEventSubscriptionToken
        {
            private readonly PortosNotificationClient client;

            public Subscription(PortosNotificationClient client, Action<string, ResourceChangeAction, UserIdentity, object> deliver)
            {
                this.client = client;
                Deliver = deliver;
            }

            public Action<string, ResourceChangeAction, UserIdentity, object> Deliver { get; }

            public Task UnsubscribeAsync(CancellationToken cancellationToken)
            {
                cancellationToken.ThrowIfCancellationRequested();
                lock (client.sync)
                    client.subscriptions.Remove(this);
                return Task.CompletedTask;
            }
        }
    }
}
