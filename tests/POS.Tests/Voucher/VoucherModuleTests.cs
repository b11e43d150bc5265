/*
 * Runs the voucher lookup page against a fake voucher server inside the shared program host.
 * StartAsync starts the host and sets up the module from settings that point at the server. It
 * then resolves the lookup view model and navigates to it. Each test binds the lookup to an open
 * ticket through SaleEnteredEvent and then runs its find and apply commands. One test follows a
 * voucher from lookup to discount line to being marked used after the ticket closes. The other
 * checks that an unknown code produces a single not-found notification.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.VoucherModule;
using CyroRex.Portos.POS.Modules.VoucherModule.ViewModels;
using FakeDevices.Voucher;
using POS.Tests.Fiscal;
using Prism.Commands;
using Unity;
using Xunit;

namespace POS.Tests.Voucher
{
    /// <summary>
    /// The voucher lookup page against the voucher server of stubs/FakeDevices, with the module set
    /// up from its settings as the program does.
    /// </summary>
    [Collection(nameof(ProgramHost))]
    public class VoucherModuleTests
    {
        /// <summary>
        /// The same constant is passed to each FakeVoucherServer and to the module, so the module's
        /// requests carry the key that server expects.
        /// </summary>
        private const string ApiKey = "00112233445566778899aabbccddeeff";

        private static async Task<(ProgramHost Host, VoucherLookupViewModel Lookup)> StartAsync(FakeVoucherServer server)
        {
            var host = await ProgramHost.StartAsync();
            ProgramHost.Initialize(() => host.Modules.Initialize<VoucherModule>(
                ("Active", "true"), ("UserName", "pokladna"), ("ServerBaseAddress", server.BaseAddress), ("ApiKey", ApiKey), ("VoucherVatCategory", "3")));
            // The cast to the concrete view model gives access to Search, Voucher and
            // CurrentTicket.
            var lookup = (VoucherLookupViewModel)host.Container.Resolve<IVoucherLookupViewModel>();
            lookup.NavigateTo(host.Navigation, () => { });
            return (host, lookup);
        }

        [Fact]
        public async Task A_voucher_is_checked_applied_to_the_ticket_and_used_when_the_ticket_closes()
        {
            using (var server = new FakeVoucherServer(0, ApiKey))
            {
                server.Add("V-100", 10, DateTime.Now.AddDays(30), activated: true);
                var (host, lookup) = await StartAsync(server);
                var ticket = await host.OpenTicketAsync(3);
                // The lookup learns its ticket only from this event, and applying a voucher needs
                // one.
                host.Modules.EventAggregator.GetEvent<SaleEnteredEvent>().Publish(ticket);

                lookup.Search = "V-100";
                // The command is cast so its Execute can be awaited, so the assertions run after
                // the search has finished.
                await ((DelegateCommand)lookup.FindVoucherCommand).Execute();
                Assert.True(lookup.Voucher.IsActivated);
                await ((DelegateCommand)lookup.ApplyVoucherCommand).Execute();

                // The ticket is reloaded through the ticket manager, so the assertions see what
                // was saved rather than the in-memory object.
                var saved = await host.Container.Resolve<ITicketManager>().GetAsync(ticket.Id, ProgramHost.None);
                var line = saved.Items.Single(i => i.Plu.Name == "Poukaz V-100");
                Assert.Equal(-10m, line.UnitPriceBrutto.Amount);
                // The voucher of 10 lowers the ticket's rounded net total from 15.80 to 5.80.
                Assert.Equal(15.80m - 10m, saved.TotalAmountNettoRounded.Amount);

                // As 020 does when a ticket closes on this till.
                var closed = await host.CloseAsync(saved, await host.Container.Resolve<IPaymentTypeManager>().GetCashAsync(ProgramHost.None));
                // Once this event is published, the lookup drops its ticket and the voucher
                // becomes used.
                host.Modules.EventAggregator.GetEvent<TicketClosedEvent>().Publish(closed);
                Assert.Null(lookup.CurrentTicket);
                // The server is marked used asynchronously, so it is polled up to 300 times at 100
                // ms.
                for (var i = 0; i < 300 && !server.StateOf("V-100").Used; i++)
                    await Task.Delay(100);

                Assert.True(server.StateOf("V-100").Used);
                Assert.Empty(host.Operator.Notifications);
            }
        }

        [Fact]
        public async Task An_unknown_code_is_refused()
        {
            using (var server = new FakeVoucherServer(0, ApiKey))
            {
                var (host, lookup) = await StartAsync(server);
                host.Modules.EventAggregator.GetEvent<SaleEnteredEvent>().Publish(await host.OpenTicketAsync(1));

                lookup.Search = "X-1";
                await ((DelegateCommand)lookup.FindVoucherCommand).Execute();

                Assert.Null(lookup.Voucher);
                // Exactly one notification is expected, and its content names VoucherNotFound.
                Assert.Contains("VoucherNotFound", Assert.Single(host.Operator.Notifications).Content);
            }
        }
    }
}
