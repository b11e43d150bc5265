/*
 * Runs the sale-screen jobs of the presentation logic module against the program host, whose
 * container carries the shared services and the presentation logic module, both initialized in
 * StartAsync. StartAsync also subscribes to the ticket events and collects each one into a list
 * that the tests read afterwards. SearchAsync turns search text into a pick, AddAsync turns that
 * pick into a ticket line, and ViewModelOf gets a ticket's view model from the cache. Tests that
 * change back office data save it on the fake server first, because the search and the lookups
 * read it back through the managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Extensions;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services.PluQueryProcessing;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Tickets.Models;
using CyroRex.Portos.POS.Modules.SharedServicesModule;
using CyroRex.Portos.POS.Services;
using POS.Tests.Fiscal;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using Unity;
using Xunit;
using static POS.Tests.Fiscal.ProgramHost;

namespace POS.Tests.PresentationLogic
{
    /// <summary>
    /// The sale jobs of 020 through its own registrations, against the API replacement. What is
    /// built on PresentationCore/PresentationFramework can't run under Mono (the sale screen's key
    /// binding, the PLU list's and close screen's collection views, the decimal text converters):
    /// the PLU search runs through the query preprocessors and the filter as PluListViewModel runs
    /// them, the pick is added as SaleViewModel adds it, and the close runs through the ticket view
    /// model as the close screen binds it.
    /// </summary>
    public class PresentationLogicTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this list starts empty in every test and
        /// then holds that test's events in the order they were published.
        /// </summary>
        private readonly List<object> published = new List<object>();

        /// <summary>
        /// Shared services are initialized before the presentation logic module, and both use the
        /// host's container; the event subscriptions are made last, once the modules are in place.
        /// </summary>
        private async Task<ProgramHost> StartAsync()
        {
            var host = await ProgramHost.StartAsync();
            new SharedServicesModule(host.Container).Initialize();
            ProgramHost.Initialize(() => new PresentationLogicModule(host.Container).Initialize());
            var events = host.Container.Resolve<IEventAggregator>();
            // The true argument makes Prism keep a strong reference to the lambda. Without it, the
            // subscription could be lost to garbage collection partway through a test.
            events.GetEvent<TicketItemAddedEvent>().Subscribe((TicketItemAddedEventArgs e) => published.Add(e), true);
            events.GetEvent<TicketItemDeletedEvent>().Subscribe((TicketItemDeletedEventArgs e) => published.Add(e), true);
            events.GetEvent<TicketClosingEvent>().Subscribe((TicketClosingEventArgs e) => published.Add(e), true);
            events.GetEvent<TicketClosedEvent>().Subscribe((Ticket e) => published.Add(e), true);
            return host;
        }

        /// <summary>What the search text picks in PluListViewModel: the preprocessed query over the active PLUs.</summary>
        private static async Task<PluSelectedEventArgs> SearchAsync(ProgramHost host, string searchText)
        {
            var context = new PluQueryPreprocessingContext(searchText);
            // Every preprocessor works on the same context, in this order. For "3*2", the quantity
            // 3 is taken out and "2" is left as the search query; for "2,5*1", the quantity is 2.5
            // and the query is "1".
            foreach (var preprocessor in new IPluQueryPreprocessor[] { CalcModeQueryPreprocessor.Instance, ScaleCodeQueryPreprocessor.Instance, SearchModeQueryPreprocessor.Instance })
                preprocessor.Process(context);
            // A flag a preprocessor left unset counts as false, so the name and the code are both
            // searched unless a preprocessor turned one of them off.
            var filter = new PluQueryViewModel
            {
                SearchPattern = context.SearchQuery,
                SkipSearchingByName = context.SkipSearchingByName ?? false,
                SkipSearchingByCode = context.SkipSearchingByCode ?? false,
            };
            var query = new PluQuery();
            query.Filter.IsActive.Value = true;
            // Ordering by code makes the pick the same on every run when several PLUs match. With
            // an empty search, the PLU with the lowest code wins, which is code 1.
            var plu = (await host.Container.Resolve<IPluManager>().GetAllAsync(query, None)).Items.Where(filter.Filter).OrderBy(p => p.Code).FirstOrDefault();
            // No match gives null, which the unknown-code test expects. When no quantity was
            // typed, the quantity stays null, and AddAsync then uses 1.
            return plu is null ? null : new PluSelectedEventArgs(plu.DeepClone(), context.Quantity);
        }

        /// <summary>The pick added as SaleViewModel adds it: a line of the PLU at its price, merged on the device's maximum.</summary>
        private static async Task AddAsync(ProgramHost host, ITicketViewModel ticket, PluSelectedEventArgs args)
        {
            var pluItem = await host.Container.Resolve<ITicketItemPluFactory>().CreateAsync(args.Plu, ticket.PurchaseType, None);
            // The line is priced at the PLU's retail price as the gross unit price. Its quantity
            // is in the PLU's own unit.
            var ticketItem = new TicketItem(pluItem) { Quantity = new Quantity(args.Quantity ?? 1, args.Plu.Unit), UnitPriceBrutto = args.Plu.RetailPrice };
            // A pick that matches an existing line is merged into it. For example, "2*1" after "1"
            // turns the espresso line into 3 pieces instead of adding a second line.
            ticket.Items.MergeOrAdd(host.Container.Resolve<ITicketItemViewModelFactory>().Create(ticketItem), 999);
        }

        /// <summary>
        /// Both the tests and the screens reach a ticket's view model through this cache, keyed by
        /// the ticket's id.
        /// </summary>
        private static ITicketViewModel ViewModelOf(ProgramHost host, Ticket ticket) => host.Container.Resolve<ITicketViewModelCache>().GetOrCreate(ticket.Id, ticket);

        [Fact]
        public async Task Plus_added_by_code_by_quantity_times_code_and_by_scale_ean_make_the_ticket_total()
        {
            var host = await StartAsync();
            // The back office gives the weighed apples the scale's item number.
            var apples = host.Client.Api.Server.Find<Newtonsoft.Json.Linq.JObject>("plus", "plu-4");
            // After this save, the scale EAN searched below finds the apples by this item number.
            apples["Codes"] = new Newtonsoft.Json.Linq.JArray("280004");
            host.Client.Api.Server.Save<Newtonsoft.Json.Linq.JObject>(host.Auth.AccessToken, "plus", "plu-4", apples);
            var ticket = ViewModelOf(host, await host.OpenTicketAsync());
            Assert.True(ticket.IsEmpty);

            await AddAsync(host, ticket, await SearchAsync(host, "1"));
            await AddAsync(host, ticket, await SearchAsync(host, "3*2"));
            // The apples come out as a 1.25 line, as the quantity check below asserts.
            await AddAsync(host, ticket, await SearchAsync(host, "2800040012500"));
            // This is merged into the espresso line from the "1" search: 1 + 2 = 3.
            await AddAsync(host, ticket, await SearchAsync(host, "2*1"));
            await ticket.Submit(None);

            var items = (await host.Container.Resolve<ITicketManager>().GetAsync(ticket.Id, None)).Items;
            Assert.Equal(new[] { "Espresso", "Minerálna voda 0,5 l", "Jablká" }, items.Select(i => i.Plu.Name));
            Assert.Equal(new[] { 3m, 3m, 1.25m }, items.Select(i => i.Quantity.Amount));
            // Worked total: 3 × 1.50 + 3 × 1.20 + 2.36 = 4.50 + 3.60 + 2.36 = 10.46.
            Assert.Equal(3 * 1.50m + 3 * 1.20m + 2.36m, ticket.TotalAmountNetto.Amount);

            // A line removed on screen leaves the ticket and is reported.
            ticket.Items[1].RemoveCommand.Execute();
            // Index 1 is the water line, because the second espresso pick was merged rather than
            // added.
            Assert.Equal(2, ticket.GetUnderlyingModel().Items.Count);
            // Exactly one deletion is reported, and it names the line that was removed.
            Assert.Equal("Minerálna voda 0,5 l", Assert.Single(published.OfType<TicketItemDeletedEventArgs>()).TicketItem.Plu.Name);
        }

        [Fact]
        public async Task A_line_added_on_screen_is_removed_before_any_save()
        {
            var host = await StartAsync();
            var ticket = ViewModelOf(host, await host.OpenTicketAsync());
            await AddAsync(host, ticket, await SearchAsync(host, "1"));

            // The line was never submitted, yet removing it still takes it out of the model and
            // publishes a deletion.
            ticket.Items.Single().RemoveCommand.Execute();

            Assert.Empty(ticket.GetUnderlyingModel().Items);
            Assert.Equal("Espresso", Assert.Single(published.OfType<TicketItemDeletedEventArgs>()).TicketItem.Plu.Name);
        }

        [Fact]
        public async Task The_customer_detail_shows_the_customer_of_the_ticket()
        {
            var host = await StartAsync();
            var ticket = await host.OpenTicketAsync();
            // The ticket's customer is built from card 1001 as the customer manager returns it.
            ticket.Customer = CustomerInfo.Create(await host.Container.Resolve<ICustomerManager>().GetAsync("1001", None));
            var customer = host.Container.Resolve<CustomerViewModel>();
            // The navigation content loader resolves the view by this name through the service
            // locator, so the view is registered under the name used in the navigation request.
            host.Container.RegisterInstance<object>("CustomerDetailView", new View { DataContext = customer });
            var region = new Region { Name = "MainRegion" };
            // The navigation service is put together by hand over the current service locator, and
            // its Region is set so that it navigates within this region.
            region.NavigationService = new RegionAsyncNavigationService(new RegionAsyncNavigationContentLoader(CommonServiceLocator.ServiceLocator.Current), new RegionNavigationJournal()) { Region = region };

            // As the sale screen goes to its ticket's customer.
            var navigated = new TaskCompletionSource<NavigationResult>();
            // The card id in the navigation parameters is the only way the customer reaches the
            // view model. The callback completes the task that is awaited below.
            region.NavigationService.RequestNavigate("CustomerDetailView", navigated.SetResult, new NavigationParameters { { "cardId", ticket.Customer.CardId } });

            Assert.True((await navigated.Task).Result);
            Assert.Equal("Firma s.r.o.", customer.Name);
            Assert.Equal("1001", customer.CardId);
        }

        /// <summary>A view as the region holds it: its view model is its DataContext.</summary>
        private sealed class View
        {
            public object DataContext { get; set; }
        }

        [Fact]
        public async Task An_empty_or_unknown_code_picks_no_plu_and_adds_nothing()
        {
            var host = await StartAsync();

            Assert.Null(await SearchAsync(host, "999"));
            // A typed quantity does not help an unknown code: nothing is picked.
            Assert.Null(await SearchAsync(host, "2*999"));
            // An empty search filters nothing out, so the first PLU of the list is the one picked.
            Assert.Equal(1, (await SearchAsync(host, "")).Plu.Code);
            // A PLU without a category is passed over by a name that matches nothing.
            var apples = host.Client.Api.Server.Find<Newtonsoft.Json.Linq.JObject>("plus", "plu-4");
            // The cleared category is saved on the server, so the next search reads the apples
            // without it.
            apples["ArticleCategoryLabel"] = null;
            host.Client.Api.Server.Save<Newtonsoft.Json.Linq.JObject>(host.Auth.AccessToken, "plus", "plu-4", apples);
            Assert.Null(await SearchAsync(host, "Čaj"));
        }

        [Fact]
        public void A_quantity_typed_with_a_decimal_comma_is_read_as_such_in_any_culture()
        {
            // The UI culture is process-wide state, so it is saved here and put back in the
            // finally block. Other tests then see the culture they started with.
            var culture = System.Globalization.CultureInfo.CurrentUICulture;
            try
            {
                // en-US uses a dot as its decimal separator, so the comma in "2,5" is read as a
                // decimal point whatever the culture is.
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                var context = new PluQueryPreprocessingContext("2,5*1");

                CalcModeQueryPreprocessor.Instance.Process(context);

                Assert.Equal(2.5m, context.Quantity);
                Assert.Equal("1", context.SearchQuery);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void A_zone_keeps_its_table_through_the_grid_and_takes_the_mode_it_is_selected_in()
        {
            // The zone has two tables, so Tables[1] is T2.
            var zone = new Zone { Name = "Terasa", Items = { new ZoneItem { Name = "T1", IsTable = true }, new ZoneItem { Name = "T2", IsTable = true } } };
            var filter = new TicketFilter();
            var group = new ZoneTicketsGroup(zone, new System.Collections.ObjectModel.ObservableCollection<ITicketViewModel>(), filter);

            // As TicketsViewModel tells the group: OnActivated when it is selected, OnDisplayModeChanged when the mode changes on it.
            group.OnActivated(TicketDisplayMode.List);
            // The table is chosen in list mode, which sets the filter's table.
            group.SelectedTable = group.Tables[1];
            group.OnDisplayModeChanged(TicketDisplayMode.Grid);
            group.OnActivated(TicketDisplayMode.Grid);
            // Going back to list mode on the same group keeps T2, even though the group was shown
            // in grid mode in between.
            group.OnDisplayModeChanged(TicketDisplayMode.List);
            Assert.Equal("T2", filter.LocationTableName);

            // The grid was chosen while another group was shown.
            group.OnActivated(TicketDisplayMode.Grid);
            // Being activated straight into grid mode, with no mode change on this group, clears
            // the table from the filter.
            Assert.Null(filter.LocationTableName);
        }

        [Fact]
        public async Task A_ticket_is_closed_with_a_card_and_a_cash_payment_rounded_to_five_cents()
        {
            var host = await StartAsync();
            var ticket = ViewModelOf(host, await host.OpenTicketAsync(1, 4));
            var total = ticket.TotalAmountNetto;
            // Worked total: 2 × 1.50 + 2 × 1.89 = 3.00 + 3.78 = 6.78.
            Assert.Equal(2 * 1.50m + 2 * 1.89m, total.Amount);

            // As the close screen binds two payment types: 5.00 by card, the rest in cash rounded.
            var paymentTypes = await host.Container.Resolve<IPaymentTypeManager>().GetAllActiveAsync(None);
            var card = new Money(5m, total.CurrencyLabel);
            // The rounding is worked out on what is left after the card: 6.78 − 5.00 = 1.78, which
            // rounds up to 1.80, giving a rounding of 0.02.
            var rounding = host.Container.Resolve<IRoundingService>().GetRoundingAmount(total - card);
            ticket.RoundingAmount = rounding;
            ticket.Payments.Add(new TicketPaymentViewModel(TicketPayment.Create(paymentTypes.Single(p => p.Category == PaymentTypeCategory.CreditCard), card)));
            // The cash payment includes the rounding, so the two payments add up to 6.78 + 0.02 =
            // 6.80.
            ticket.Payments.Add(new TicketPaymentViewModel(TicketPayment.Create(paymentTypes.Single(p => p.Category == PaymentTypeCategory.Cash), total - card + rounding)));

            await ticket.Close(new TicketCloseContext { Fiscal = { Name = "F01" } }, None);

            Assert.Equal(0.02m, rounding.Amount);
            Assert.True(ticket.IsClosed);
            var closed = await host.Container.Resolve<ITicketManager>().GetAsync(ticket.Id, None);
            Assert.True(closed.IsClosed);
            Assert.Equal(new[] { 5m, 1.80m }, closed.Payments.Select(p => p.Amount.Amount));
            // The closing event comes just before the closed ticket, and the closed ticket is the
            // last thing published.
            Assert.IsType<TicketClosingEventArgs>(published[published.Count - 2]);
            Assert.Equal(ticket.Id, Assert.IsType<Ticket>(published.Last()).Id);
            // A ticket that is already closed cannot be closed again; the second call throws.
            await Assert.ThrowsAsync<InvalidOperationException>(() => ticket.Close(null, None));
        }

        [Fact]
        public async Task A_ticket_is_split_by_moving_an_item_to_a_new_ticket()
        {
            var host = await StartAsync();
            // The source ticket starts with two espressos and one water.
            var source = ViewModelOf(host, await host.OpenTicketAsync(1, 2));
            var destination = source.Split();
            // The dialog view model is resolved by name, in the same way the interaction request
            // finds it.
            var move = (MoveTicketItemDialogViewModel)host.Container.Resolve<object>("MoveTicketItemDialogViewModel");
            var confirmation = new MoveTicketItemConfirmation { SourceTicket = source, DestinationTicket = destination, TicketItem = source.Items[0] };

            // The dialog moves the whole line unless a part is typed in.
            ((IInteractionRequestAware)move).Notification = confirmation;
            // No partial quantity is typed, so the whole espresso line moves. The source becomes
            // dirty and the destination is still new.
            move.OkCommand.Execute();
            Assert.True(source.IsDirty && destination.IsNew);
            // The batch update saves both tickets under the split action. The checks below read
            // them back from the ticket manager.
            await new BatchTicketUpdateService(host.Container.Resolve<ITicketManager>()).Update(new[] { source, destination }, TicketsUpdateAction.Split, None);

            Assert.True(confirmation.Confirmed);
            var tickets = host.Container.Resolve<ITicketManager>();
            Assert.Equal("Minerálna voda 0,5 l", Assert.Single((await tickets.GetAsync(source.Id, None)).Items).Plu.Name);
            var moved = Assert.Single((await tickets.GetAsync(destination.Id, None)).Items);
            Assert.Equal(("Espresso", 2m), (moved.Plu.Name, moved.Quantity.Amount));
            // The new ticket takes the employee of the ticket it was split from.
            Assert.Equal(source.Employee.UserName, destination.Employee.UserName);
            Assert.False(source.IsDirty || destination.IsDirty);
        }

        [Fact]
        public async Task A_ticket_discount_confirmed_in_its_dialog_lowers_the_saved_total_and_a_cancelled_one_is_undone()
        {
            var host = await StartAsync();
            var ticket = ViewModelOf(host, await host.OpenTicketAsync(1, 2));
            var dialog = (TicketDiscountDialogViewModel)host.Container.Resolve<object>("TicketDiscountDialogViewModel");
            var confirmation = new TicketConfirmation { Ticket = ticket };

            // The rate is set on the ticket as the dialog's text field sets it (its converter needs WPF).
            ((IInteractionRequestAware)dialog).Notification = confirmation;
            // The rate is set on the model before OK, just as the text field would set it. The
            // saved total is then 0.9 × (3.00 + 2.40) = 4.86.
            ticket.GetUnderlyingModel().DiscountRate = 10m;
            dialog.OkCommand.Execute();
            await ticket.Submit(None);

            Assert.True(confirmation.Confirmed);
            Assert.Equal(0.9m * (2 * 1.50m + 2 * 1.20m), ticket.TotalAmountNetto.Amount);
            Assert.Equal(10m, (await host.Container.Resolve<ITicketManager>().GetAsync(ticket.Id, None)).DiscountRate);

            ((IInteractionRequestAware)dialog).Notification = new TicketConfirmation { Ticket = ticket };
            ticket.GetUnderlyingModel().DiscountRate = 50m;
            // Cancel undoes what was changed while the dialog was open. The rate goes back to the
            // confirmed 10, and the ticket is no longer dirty.
            dialog.CancelCommand.Execute();
            Assert.Equal(10m, ticket.GetUnderlyingModel().DiscountRate);
            Assert.False(ticket.IsDirty);
        }

        [Fact]
        public async Task A_credit_item_confirmed_for_a_customer_card_keeps_its_amount_a_cancelled_one_is_undone_and_needs_the_credit_role()
        {
            var host = await StartAsync();
            var plus = (await host.Container.Resolve<IPluManager>().GetAllAsync(new PluQuery(), None)).Items;
            var vats = await host.Container.Resolve<IVatManager>().GetAllAsync(None);
            ITicketItemViewModel ItemOf(Plu plu) => host.Container.Resolve<ITicketItemViewModelFactory>().Create(
                new TicketItem(TicketItemPlu.Create(plu, vats.Single(v => v.Category == plu.VatCategory))) { Quantity = new Quantity(1, plu.Unit), UnitPriceBrutto = plu.RetailPrice });
            var credit = plus.First().DeepClone();
            // A copy of the first PLU is turned into a credit item, so the dialog will take it.
            credit.Type = PluType.CreditKredit;
            var item = ItemOf(credit);
            var dialog = (CreditTicketItemDialogViewModel)host.Container.Resolve<object>("CreditTicketItemDialogViewModel");

            // As the sale screen raises it for the ticket's customer; the amount is set as the dialog's text field sets it (its converter needs WPF).
            var confirmation = new CreditTicketItemConfirmation { TicketItem = item, CustomerCardId = "1002" };
            ((IInteractionRequestAware)dialog).Notification = confirmation;
            // The customer is looked up after the notification is set. The loop waits up to 300 ×
            // 10 ms = 3 s for the lookup to finish.
            for (var i = 0; i < 300 && dialog.Customer is null; i++)
                await Task.Delay(10);
            Assert.Equal("Ján Novák", dialog.Customer.Name);
            // The credit amount is held in the line's quantity.
            item.GetUnderlyingModel().Quantity = new Quantity(20, credit.Unit);
            dialog.OkCommand.Execute();
            Assert.True(confirmation.Confirmed);
            Assert.Equal(20m, item.GetUnderlyingModel().Quantity.Amount);

            ((IInteractionRequestAware)dialog).Notification = new CreditTicketItemConfirmation { TicketItem = item, CustomerCardId = "1002" };
            item.GetUnderlyingModel().Quantity = new Quantity(50, credit.Unit);
            // Cancel restores the 20 that was confirmed before and drops the 50 that was typed.
            dialog.CancelCommand.Execute();
            Assert.Equal(20m, item.GetUnderlyingModel().Quantity.Amount);

            // Only a credit item is taken, and only a user with the credit role confirms it.
            Assert.Throws<InvalidOperationException>(() => ((IInteractionRequestAware)dialog).Notification = new CreditTicketItemConfirmation { TicketItem = ItemOf(plus.First()) });
            // Once the user without the credit role is signed in, OK cannot run.
            await host.SignInAsync("jana", "1111");
            ((IInteractionRequestAware)dialog).Notification = new CreditTicketItemConfirmation { TicketItem = item, CustomerCardId = "1002" };
            Assert.False(dialog.OkCommand.CanExecute());
        }

        [Fact]
        public async Task A_ticket_changed_on_another_till_is_merged_keeping_both_sides_items()
        {
            var host = await StartAsync();
            var tickets = host.Container.Resolve<ITicketManager>();
            var opened = await host.OpenTicketAsync(1);
            var ticket = ViewModelOf(host, opened);
            var openTickets = host.Container.Resolve<OpenedTicketsCollection>();
            // The open tickets collection is loaded before the other till makes its change.
            await openTickets.Refresh(None);
            // The water is added on this till only and is not yet saved.
            await AddAsync(host, ticket, await SearchAsync(host, "2"));

            // Another till adds halušky and saves first; its version reaches this till.
            var remote = await tickets.GetAsync(opened.Id, None);
            var halusky = (await host.Container.Resolve<IPluManager>().GetAllAsync(new PluQuery(), None)).Items.Single(p => p.Code == 3);
            var vats = await host.Container.Resolve<IVatManager>().GetAllAsync(None);
            remote.Items.Add(new TicketItem(TicketItemPlu.Create(halusky, vats.Single(v => v.Category == halusky.VatCategory))) { Quantity = new Quantity(1, "ks"), UnitPriceBrutto = halusky.RetailPrice });
            // The other till's version is saved first, so this till now holds an older ticket.
            remote = await tickets.UpdateOrCreateAsync(remote, None);
            // The loop waits up to 3000 × 10 ms = 30 s for the update to be seen on this till.
            for (var i = 0; i < 3000 && !ticket.IsUpdateAvailable; i++)
                await Task.Delay(10);

            // As the sale screen answers an available update.
            Assert.True(ticket.IsUpdateAvailable);
            // Resolving the conflicts keeps the items from both sides, and submitting then saves
            // the merged ticket.
            ticket.SolveMergeConflicts().Resolve();
            await ticket.Submit(None);

            Assert.False(ticket.IsUpdateAvailable);
            var saved = await tickets.GetAsync(opened.Id, None);
            // The order shown is the original espresso, then the other till's halušky, then this
            // till's water.
            Assert.Equal(new[] { "Espresso", "Bryndzové halušky", "Minerálna voda 0,5 l" }, saved.Items.Select(i => i.Plu.Name));
        }
    }
}
