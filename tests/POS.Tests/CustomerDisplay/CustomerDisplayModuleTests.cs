/*
 * Runs the customer display module against a fake Epson display on a started program host. It
 * publishes ticket events through the module host's event aggregator and polls the display's lines
 * to see what the module wrote. The ticket comes from ProgramHost with two of PLU 1, and closing
 * pays its rounded total in cash.
 */
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.CustomerDisplayModule;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using FakeDevices.CustomerDisplay;
using POS.Tests.Fiscal;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace POS.Tests.CustomerDisplay
{
    public class CustomerDisplayModuleTests
    {
        /// <summary>The display is written off the publisher's thread, a line at a time: wait for the whole text.</summary>
        private static string[] WaitFor(FakeEpsonDisplay display, params string[] lines)
        {
            // Polls up to 600 times at 50 ms, about 30 seconds, comparing only the first
            // lines.Length lines.
            for (var i = 0; i < 600 && !display.Lines.Take(lines.Length).SequenceEqual(lines); i++)
                Thread.Sleep(50);
            // Returns what is on the display even on timeout, so a failed assert shows the actual
            // text.
            return display.Lines.Take(lines.Length).ToArray();
        }

        [Fact]
        public async Task AddedItemIsShownWithTheTotalAndThePaymentUntilTheIdleMessagesReturn()
        {
            var host = await ProgramHost.StartAsync();
            // 020 registers the rounding service the display shows the cash amount with.
            host.Container.RegisterType<IRoundingService, RoundingService>(new ContainerControlledLifetimeManager());

            // The fake's 20 columns, 2 rows and ibm852 encoding match the settings passed to the
            // module.
            using (var display = new FakeEpsonDisplay(20, 2, Encoding.GetEncoding("ibm852")))
            {
                var module = host.Modules.Initialize<CustomerDisplayModule>(("Active", "true"), ("DisplayType", "EPSON"), ("PortName", display.PortName), ("BaudRate", "9600"),
                    ("ColumnsCount", "20"), ("RowsCount", "2"), ("IdleTimeout", "300"), ("IdleMessages:0", "Vitajte"), ("IdleMessages:1", "Ďakujeme"));
                Assert.Equal(new[] { "Vitajte", "Ďakujeme" }, WaitFor(display, "Vitajte", "Ďakujeme"));

                var ticket = await host.OpenTicketAsync(1);
                host.Modules.EventAggregator.GetEvent<TicketItemAddedEvent>().Publish(new TicketItemAddedEventArgs(ticket.Items.Single(), ticket));
                // The first row names the item with its quantity; the second shows an amount and
                // the ticket total.
                Assert.Equal(new[] { "2x Espresso", "3.00    Suma:   3.00" }, WaitFor(display, "2x Espresso", "3.00    Suma:   3.00"));

                var closed = await host.CloseAsync(ticket, await host.Container.Resolve<IPaymentTypeManager>().GetCashAsync(ProgramHost.None));
                host.Modules.EventAggregator.GetEvent<TicketClosingEvent>().Publish(new TicketClosingEventArgs(closed));
                // Cash covers the total exactly, so the change row shows 0.00.
                Assert.Equal(new[] { "Prijal:     3.00 EUR", "Vrátiť:     0.00 EUR" }, WaitFor(display, "Prijal:     3.00 EUR", "Vrátiť:     0.00 EUR"));
                // Once the idle timeout passes, the idle messages come back.
                Assert.Equal("Vitajte", WaitFor(display, "Vitajte")[0]);

                module.Dispose();
            }
        }
    }
}
