/*
 * Drives the notification module end to end with an API client whose notifications are enabled. It
 * signs in, hands the token to the notification transport, initializes the module in a module host
 * and subscribes to customer changes. Updating a customer must reach the handler with the action,
 * the user and the data, and connection states must be published through the event aggregator.
 * After unsubscribing, a further update must not be delivered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.Events;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.API.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.NotificationModule;
using POS.Tests.Infrastructure;
using Unity;
using Xunit;

namespace POS.Tests.Notification
{
    public class NotificationModuleTests
    {
        /// <summary>
        /// SecureString is filled one character at a time, so the PIN is appended in a loop.
        /// </summary>
        private static SecureString Pin(string pin)
        {
            var secure = new SecureString();
            foreach (var c in pin)
                secure.AppendChar(c);
            return secure;
        }

        [Fact]
        public async Task ResourceChangeReachesTheSubscribedHandlerAndConnectionStateIsPublished()
        {
            var ct = CancellationToken.None;
            var options = new PortosClientOptions();
            options.Notifications.Enabled = true;
            var client = new PortosClient(options);
            var signIn = await client.Auth.SignIn(new UserCredentials("admin", Pin("1234"), "P01"), ct);
            // Set after sign-in because the token id is known only then; the transport's access
            // token comes from it.
            options.Notifications.Transport.Default.AccessTokenProvider = () => Task.FromResult(signIn.TokenId);

            var host = new PosModuleHost();
            host.Container.RegisterInstance(client);
            var states = new List<ConnectionState>();
            // Subscribed before Initialize so that no state published during start-up is missed;
            // true keeps the handler strongly referenced.
            host.EventAggregator.GetEvent<NotificationConnectionStateChanged>().Subscribe(c => states.Add(c.NewState), true);
            host.Initialize<NotificationModule>(("Active", "true"));
            var notificationClient = host.Container.Resolve<IResourceNotificationClient>();

            var received = new List<ResourceChangedNotification<Customer>>();
            var token = await notificationClient.SubscribeResourceChangedAsync(new ResourceChangedSubscriptionRequest<Customer>("customers", received.Add), ct);

            var customer = await client.Customers.Get("1001", ct);
            customer.Name = "Firma a.s.";
            // Saving the change is what makes a notification for the customers resource arrive.
            await client.Customers.Update("1001", customer, ct);

            Assert.Equal(new List<ConnectionState> { ConnectionState.Connecting, ConnectionState.Connected }, states);
            Assert.True(notificationClient.IsConnected);
            var notification = Assert.Single(received);
            Assert.Equal(ResourceChangeAction.Updated, notification.ResourceAction);
            Assert.Equal("admin", notification.User.UserName);
            Assert.Equal("Firma a.s.", notification.Resources.Single().Name);
            // The id in the notification's resource info matches the one read from the resource
            // itself.
            Assert.Equal(notification.Resources.Single().GetId(), notification.ResourceInfo.Single().Id);

            // After unsubscribing, no change is delivered.
            await token.UnsubscribeAsync(ct);
            // This update would add a second entry if delivery had not stopped.
            await client.Customers.Update("1001", customer, ct);
            Assert.True(token.IsUnsubscribeRequested);
            Assert.Single(received);
        }
    }
}
