/*
 * Tests start the business-logic layer in a Unity container holding a null logger factory, an
 * event aggregator, a PortosClient with notifications enabled and an AuthManager over that client.
 * NotificationModule is initialised before BusinessLogicModule, and most tests then sign in with
 * the PIN 1234. Each test resolves the managers it needs (tickets, PLUs, VAT, payment types, daily
 * sales reports, fiscal, licence) and drives them through the client. Request interceptors added
 * to client.Api count outgoing calls, which shows whether work was served from cache or refused
 * before sending. Notification tests connect the channel themselves and create probe tickets until
 * a first change arrives.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Common.Helpers;
using CyroRex.Math;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.ApiClient.Exceptions;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.NData.Extensions;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.BusinessLogicModule;
using CyroRex.Portos.POS.Modules.NotificationModule;
using CyroRex.Portos.POS.Services;
using CyroRex.Validation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace POS.Tests.BusinessLogic
{
    public class BusinessLogicModuleTests
    {
        private static readonly CancellationToken None = CancellationToken.None;

        /// <summary>
        /// The container as 010's Bootstrapper fills it: the API client (its replacement, seeded),
        /// 010's AuthManager, the event aggregator, then NotificationModule and BusinessLogicModule.
        /// </summary>
        private static async Task<IUnityContainer> StartAsync(bool signIn = true)
        {
            // Each test builds its own container, so no state is shared between tests.
            var container = new UnityContainer();
            container.RegisterInstance<ILoggerFactory>(NullLoggerFactory.Instance);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());

            var options = new PortosClientOptions();
            options.Notifications.Enabled = true;
            // The lambda resolves IAuthManager at each call rather than capturing it, so the
            // notification connection always sends the token current at that moment, which is set
            // only after sign-in.
            options.Notifications.Transport.Default.AccessTokenProvider = () => Task.FromResult(container.Resolve<IAuthManager>().AccessToken);
            var client = new PortosClient(options);
            var authManager = new AuthManager(client);
            // Container-controlled lifetime makes every resolve return these same instances, so
            // the modules and the tests share one client and one sign-in.
            container.RegisterInstance(client, new ContainerControlledLifetimeManager());
            container.RegisterInstance<IAuthManager>(authManager, new ContainerControlledLifetimeManager());

            // NotificationModule is initialised first; BusinessLogicModule comes after it on the
            // same container.
            new NotificationModule(client, container).Initialize();
            new BusinessLogicModule(container).Initialize();

            if (signIn)
                await authManager.SignIn(new AuthCredentials("admin", "P01", "1234".ToSecureString()), None);
            return container;
        }

        [Fact]
        public async Task Signs_in_with_the_pin_and_refuses_a_wrong_one()
        {
            var container = await StartAsync(signIn: false);
            var authManager = container.Resolve<IAuthManager>();

            // A wrong PIN is refused by the API with an ApiResponseException.
            await Assert.ThrowsAsync<ApiResponseException>(() => authManager.SignIn(new AuthCredentials("admin", "P01", "9999".ToSecureString()), None));
            // The refused attempt leaves the user unauthenticated, so a later sign-in starts
            // clean.
            Assert.False(authManager.User.Identity.IsAuthenticated);

            await authManager.SignIn(new AuthCredentials("admin", "P01", "1234".ToSecureString()), None);
            Assert.True(authManager.User.Identity.IsAuthenticated);
            Assert.Equal("P01", authManager.User.Identity.DeviceName);
            Assert.NotNull(authManager.AccessToken);
        }

        [Fact]
        public async Task A_ticket_with_two_items_is_saved_closed_with_a_payment_and_found_in_the_open_daily_sales_report()
        {
            var container = await StartAsync();
            var tickets = container.Resolve<ITicketManager>();
            var plus = (await container.Resolve<IPluManager>().GetAllAsync(new PluQuery(), None)).Items;
            var vats = await container.Resolve<IVatManager>().GetAllAsync(None);

            var ticket = await container.Resolve<ITicketFactory>().ComposeLocalTicketAsync("Stôl 1", PurchaseType.Default, None);
            ticket = await tickets.UpdateOrCreateAsync(ticket, None);
            Assert.NotNull(ticket.Id);

            // Adds the first two PLUs at quantity 2 and their retail price. Single matches each
            // PLU's VAT category to exactly one VAT and throws if none or several match.
            foreach (var plu in plus.Take(2))
                ticket.Items.Add(new TicketItem(TicketItemPlu.Create(plu, vats.Single(v => v.Category == plu.VatCategory))) { Quantity = new Quantity(2, plu.Unit), UnitPriceBrutto = plu.RetailPrice });
            ticket = await tickets.UpdateOrCreateAsync(ticket, None);
            Assert.Equal(2, (await tickets.GetAsync(ticket.Id, None)).Items.Count);

            var cash = await container.Resolve<IPaymentTypeManager>().GetCashAsync(None);
            // Paying exactly the rounded net total lets CloseAsync close the ticket.
            ticket.Payments.Add(TicketPayment.Create(cash, ticket.TotalAmountNettoRounded));
            var closed = await tickets.CloseAsync(ticket, None);
            Assert.True(closed.IsClosed);

            // F01 names the fiscal device whose open report the closed ticket belongs to.
            var report = await container.Resolve<IDailySalesReportManager>().GetCurrentDailySalesReportOrDefaultAsync("F01", None);
            var found = await tickets.GetByDailySalesReportsAndUserNamesAsync(new[] { report }, new[] { "admin" }, None);
            Assert.Equal(closed.Id, Assert.Single(found).Id);
            // The same report filtered by a user who sold nothing returns no tickets.
            Assert.Empty(await tickets.GetByDailySalesReportsAndUserNamesAsync(new[] { report }, new[] { "nobody" }, None));
        }

        [Fact]
        public async Task Saves_tickets_in_one_batch_and_sends_none_when_one_is_invalid()
        {
            var container = await StartAsync();
            var tickets = container.Resolve<ITicketManager>();
            var factory = container.Resolve<ITicketFactory>();
            var batch = new[] { await factory.ComposeLocalTicketAsync("A", PurchaseType.Default, None), await factory.ComposeLocalTicketAsync("B", PurchaseType.TakeAway, None) };

            // Both tickets are saved in one call, keep their order and each gets an Id.
            var saved = await tickets.UpdateOrCreateAsync(batch, TicketsUpdateAction.Update, None);
            Assert.Equal(new[] { "A", "B" }, saved.Select(t => t.Name));
            Assert.All(saved, t => Assert.NotNull(t.Id));

            var requests = 0;
            // Counts every request the API client sends from here on.
            container.Resolve<PortosClient>().Api.RequestInterceptors.Add(c => requests++);
            saved[1].CurrencyLabel = null;
            // The null CurrencyLabel makes validation throw for the whole batch before anything is
            // sent, so the valid ticket is not saved either and the request count stays 0.
            await Assert.ThrowsAsync<ValidationException>(() => tickets.UpdateOrCreateAsync(saved, TicketsUpdateAction.Split, None));
            Assert.Equal(0, requests);
        }

        [Fact]
        public async Task Finds_plus_by_code_ean_and_name()
        {
            var container = await StartAsync();
            var plus = container.Resolve<IPluManager>();

            Assert.Equal("Espresso", (await plus.GetAsync(new PluId(1, "S01"), None)).Name);
            // An unknown PLU id throws InvalidOperationException instead of returning null.
            await Assert.ThrowsAsync<InvalidOperationException>(() => plus.GetAsync(new PluId(999, "S01"), None));

            foreach (var search in new[] { "8580000000016", "espresso" })
            {
                var query = new PluQuery();
                // The same search text matches the EAN and the name regardless of case, and both
                // find only plu-1.
                query.Filter.Search.SetValue(search);
                Assert.Equal("plu-1", Assert.Single((await plus.GetAllAsync(query, None)).Items).Id);
            }
        }

        [Fact]
        public async Task The_daily_closing_ends_the_open_daily_sales_report()
        {
            var container = await StartAsync();
            var fiscals = container.Resolve<IFiscalManager>();
            var reports = container.Resolve<IDailySalesReportManager>();
            var open = await reports.GetCurrentDailySalesReportOrDefaultAsync("F01", None);
            DailySalesReportCreatedEventArgs created = null;
            fiscals.DailySalesReportCreated += (s, e) => created = e;

            // The daily closing ends the report that was open: same Id, now closed, and the
            // DailySalesReportCreated event fires.
            var report = await fiscals.PerformDailySalesReport("F01", None);

            Assert.Equal(open.Id, report.Id);
            Assert.True(report.IsClosed);
            Assert.NotNull(created);
            // Once closed, F01 has no current report until a new one is opened.
            Assert.Null(await reports.GetCurrentDailySalesReportOrDefaultAsync("F01", None));
        }

        [Fact]
        public async Task A_change_written_elsewhere_reaches_the_cache_through_a_notification()
        {
            var container = await StartAsync();
            var client = container.Resolve<PortosClient>();
            var tickets = container.Resolve<ITicketManager>();
            var notified = new SemaphoreSlim(0);
            // The release runs on the publishing thread, and true keeps the lambda subscribed as a
            // strong reference.
            container.Resolve<IEventAggregator>().GetEvent<ResourceChangedNotificationEvent<Ticket>>().Subscribe((ResourceChangedNotification<Ticket> n) => notified.Release(), ThreadOption.PublisherThread, true);

            // As 010 does on sign-in; the stores subscribe 10 s after the connection, so tickets are
            // written elsewhere until the ticket store is notified of one.
            await client.Notifications.ConnectAsync(None);
            // Up to 120 probes 250 ms apart, so about 30 s, until the first ticket notification
            // arrives.
            for (var i = 0; i < 120 && notified.CurrentCount == 0; i++)
            {
                await client.Tickets.Create(TicketDto.Create(new Ticket { Name = "Probe", CurrencyLabel = "EUR" }), None);
                await Task.Delay(250);
            }
            // Consumes the release caused by a probe, so the waits below count only the two
            // tickets that follow.
            Assert.True(await notified.WaitAsync(TimeSpan.FromSeconds(30)));

            var first = await client.Tickets.Create(TicketDto.Create(new Ticket { Name = "A", CurrencyLabel = "EUR" }), None);
            var second = await client.Tickets.Create(TicketDto.Create(new Ticket { Name = "B", CurrencyLabel = "EUR" }), None);
            // Each WaitAsync takes one release, so both A and B must have been notified.
            Assert.True(await notified.WaitAsync(TimeSpan.FromSeconds(30)) && await notified.WaitAsync(TimeSpan.FromSeconds(30)));

            var requests = 0;
            client.Api.RequestInterceptors.Add(c => requests++);
            Assert.Equal("A", (await tickets.GetAsync(first.Id, None)).Name);
            Assert.Equal("B", (await tickets.GetAsync(second.Id, None)).Name);
            // No request was sent for either read, so both tickets came from the cache the
            // notifications filled.
            Assert.Equal(0, requests);
        }

        [Fact]
        public async Task A_connection_dropped_and_made_again_delivers_each_change_once()
        {
            var container = await StartAsync();
            var client = container.Resolve<PortosClient>();
            container.Resolve<ITicketManager>();
            var notified = 0;
            container.Resolve<IEventAggregator>().GetEvent<ResourceChangedNotificationEvent<Ticket>>().Subscribe((ResourceChangedNotification<Ticket> n) => Interlocked.Increment(ref notified), ThreadOption.PublisherThread, true);

            await client.Notifications.ConnectAsync(None);
            // Connect, drop and connect again, so any subscription left from the first connection
            // would deliver a change twice.
            await client.Notifications.DisconnectAsync(None);
            await client.Notifications.ConnectAsync(None);
            for (var i = 0; i < 120 && notified == 0; i++)
            {
                await client.Tickets.Create(TicketDto.Create(new Ticket { Name = "Probe", CurrencyLabel = "EUR" }), None);
                await Task.Delay(250);
            }
            // The pause lets late probe notifications arrive before the counter is reset, so only
            // ticket A is counted.
            await Task.Delay(1000);
            Interlocked.Exchange(ref notified, 0);

            await client.Tickets.Create(TicketDto.Create(new Ticket { Name = "A", CurrencyLabel = "EUR" }), None);
            await Task.Delay(1000);

            // Exactly one notification for one change: a duplicate after reconnecting would give
            // 2.
            Assert.Equal(1, notified);
        }

        [Fact]
        public async Task The_licence_is_refused_and_LicenceExpiredEvent_published()
        {
            var container = await StartAsync();
            var expired = false;
            // true keeps the lambda subscribed as a strong reference for the rest of the test.
            container.Resolve<IEventAggregator>().GetEvent<LicenceExpiredEvent>().Subscribe(() => expired = true, true);

            // Fetching the licence is refused by the API, and LicenceExpiredEvent is published as
            // well.
            await Assert.ThrowsAsync<ApiResponseException>(() => container.Resolve<ILicenceManager>().GetLicenceAsync(None));

            Assert.True(expired);
        }
    }
}
