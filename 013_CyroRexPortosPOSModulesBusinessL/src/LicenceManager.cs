/*
 * Keeps the current product licence in memory and announces each change through both
 * LicenceChanged and a Prism LicenceChangedEvent. GetLicenceAsync and licence-activated push
 * notifications set the value. A response interceptor registered in the constructor clears it when
 * any API response carries the LicenceExpired error code. On every change of the notification
 * connection, the cached field is reset and the push subscription is torn down, then renewed if
 * the client is connected.
 */
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.ApiClient.Models;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.Notifications.Client;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal sealed class LicenceManager : ILicenceManager
    {
        /// <summary>
        /// Backing field for Licence; it is written directly only on a connection change, where no
        /// change events fire.
        /// </summary>
        private ProductLicence? licence;
        /// <summary>
        /// Token of the current licence-activated subscription; it is null until a subscription
        /// finishes and again after a connection change.
        /// </summary>
        private INotificationEventSubscriptionToken? notificationSubscriptionToken;

        private readonly PortosClient client;
        private readonly IResourceNotificationClient notification;
        private readonly IEventAggregator eventAggregator;
        
        public event EventHandler<LicenceChangedEventArgs>? LicenceChanged;

        public LicenceManager(PortosClient client, IResourceNotificationClient notificationClient,
            IEventAggregator eventAggregator)
        {
            this.client = client ?? throw new ArgumentNullException(nameof(client));
            this.notification = notificationClient ?? throw new ArgumentNullException(nameof(notificationClient));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // Registered once per instance, so every response sent through client.Api is checked
            // for the expired code.
            client.Api.ResponseInterceptors.Add(LicenceExpiredResponseInterceptor);
            // Each connection subscribes to the licence-activated push again.
            notificationClient.IsConnectedChanged += OnNotificationClientIsConnectedChanged;
        }

        private ProductLicence? Licence
        {
            get => this.licence;
            set
            {
                // Events fire only when the value differs by !=, so setting the same value twice
                // is silent.
                if (value != this.licence)
                {
                    this.licence = value;

                    LicenceChanged?.Invoke(this, new LicenceChangedEventArgs(value));
                    eventAggregator.GetEvent<LicenceChangedEvent>().Publish(this.licence);
                }
            }
        }

        private bool LicenceExpiredResponseInterceptor(ResponseInterceptorContext context)
        {
            // The null-conditional chain treats a missing response or a missing error as not
            // expired.
            if (context.Response?.Error?.HasCode(ErrorCodes.LicenceExpired) == true)
            {
                OnLicenceExpired();
            }

            // Returns false whether or not the expired code was found.
            return false;
        }

        public async Task<ProductLicence> GetLicenceAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var value = Licence;
            var dto = await client.Licence.Get(cancellationToken).ConfigureAwait(false);
            // Copies the listed fields into a new ProductLicenceDto and maps it to the model;
            // assigning Licence raises the change events if the value differs.
            Licence = value = new ProductLicenceDto
            {
                CertificateId = dto.CertificateId,
                ActivationDate = dto.ActivationDate,
                DKPs = dto.DKPs,
                ExpirationDate = dto.ExpirationDate,
                MaxDevicesCount = dto.MaxDevicesCount,
                Modules = dto.Modules,
            }.ToModel();

            return value;
        }

        private void OnNotificationClientIsConnectedChanged(bool isConnected)
        {
            // The field is set directly, so subscribers are not told that the licence was cleared.
            licence = default;

            // A local copy lets the field be cleared at once while the background task still
            // unsubscribes the old token.
            var token = notificationSubscriptionToken;
            if (token is not null)
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                Task.Run(() => token.UnsubscribeAsync(CancellationToken.None));
#pragma warning restore CS4014
                notificationSubscriptionToken = default;
            }

            if (isConnected)
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                // Runs fire-and-forget; the token is stored only when
                // SubscribeLicenceActivatedAsync completes.
                Task.Run(() => SubscribeResourceChangedAsync(CancellationToken.None));
#pragma warning restore CS4014
            }
        }

        private async Task SubscribeResourceChangedAsync(CancellationToken cancellationToken)
        {
            notificationSubscriptionToken = await client.Notifications.SubscribeLicenceActivatedAsync(OnLicenceActivationNotificationReceived,
                cancellationToken).ConfigureAwait(false);
        }

        private void OnLicenceActivationNotificationReceived(LicenceActivatedNotification notification)
        {
            // The payload is assigned through the property, so a differing value raises both
            // change events.
            Licence = notification.Payload;
        }

        private void OnLicenceExpired()
        {
            // Cleared through the property, so the change events fire before LicenceExpiredEvent
            // is published.
            Licence = null;
            eventAggregator.GetEvent<LicenceExpiredEvent>().Publish();
        }
    }
}
