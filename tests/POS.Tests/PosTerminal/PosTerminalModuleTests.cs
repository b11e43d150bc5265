/*
 * Tests that start the terminal module through the program host for each supported protocol, each
 * against a fake device reached over a serial line, a virtual serial pair or a local TCP port.
 * StartAsync puts the activation and protocol settings in front of the caller's and initializes
 * the module. For terminals with a screen, StartWithScreenAsync also rebuilds the module's
 * settings and resolves the service by hand. CloseByCardAsync then pays one ticket by card and
 * closes it, and each test checks the returned context, the ticket's state and what the fake
 * recorded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using CyroRex.BrariVo.Configuration;
using CyroRex.BrariVo;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Configuration;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.UI;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Services;
using CyroRex.Portos.POS.Modules.PosTerminalModule;
using CyroRex.mPOS.Core.Models;
using FakeDevices.AxaTerminal;
using FakeDevices.CalveTec;
using FakeDevices.Dranonix;
using FakeDevices.Prtc02;
using FakeDevices.Terminals;
using FakeDevices;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using POS.Tests.Fiscal;
using Prism.Events;
using Unity.Resolution;
using Unity;
using Xunit;

namespace POS.Tests.PosTerminal
{
    /// <summary>
    /// The module initialized as the program does, with each terminal type against its fake, and a
    /// ticket closed as 020's CloseTicketViewModel closes it: the card pays it, PreviewTicketClosingEvent
    /// goes out off the UI thread, and the ticket closes unless a subscriber cancelled.
    /// </summary>
    public class PosTerminalModuleTests
    {
        /// <summary>
        /// Serial line settings shared by the serial terminals; each test appends the PortName that
        /// its fake or its virtual pair exposes.
        /// </summary>
        private static readonly (string, string)[] Serial = { ("SerialPort:BaudRate", "9600"), ("SerialPort:DataBits", "8"), ("SerialPort:Parity", "None"), ("SerialPort:StopBits", "1"), ("SerialPort:FlowControl", "None") };

        private static async Task<ProgramHost> StartAsync(string protocol, params (string Key, string Value)[] settings)
        {
            var host = await ProgramHost.StartAsync();
            // Every start is active and names the protocol in version 1; the caller's settings
            // follow these three in order.
            settings = new[] { ("Active", "true"), ("Protocol:Name", protocol), ("Protocol:Version", "1") }.Concat(settings).ToArray();
            ProgramHost.Initialize(() => host.Modules.Initialize<PosTerminalModule>(settings));
            return host;
        }

        /// <summary>
        /// A terminal with a screen stops Initialize under Mono at the screen's WPF view, before the
        /// service is resolved: the rest of Initialize, as it runs once the menu is registered.
        /// </summary>
        private static async Task<(ProgramHost Host, PosTerminalModuleSettings Settings, IPosTerminal Terminal)> StartWithScreenAsync(string protocol, params (string Key, string Value)[] settings)
        {
            var host = await StartAsync(protocol, settings);
            // The same keys the module reads, each prefixed with "PosTerminal:" and taken back out
            // as that section below; StartAsync's reassignment did not change the caller's array,
            // so Protocol:Name is appended here again.
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(settings.Append(("Protocol:Name", protocol)).Select(s => new KeyValuePair<string, string>("PosTerminal:" + s.Item1, s.Item2)))
                .Build();
            var moduleSettings = new PosTerminalModuleSettings(new PosModuleSettings(configuration.GetSection("PosTerminal")));
            // Only two protocols come through this path: "BririBex" picks its own factory, and any
            // other name resolves the CsobPrtc02 factory.
            var factory = protocol == "BririBex" ? (IPosTerminalFactory)host.Container.Resolve<BririBexPosTerminalFactory>() : host.Container.Resolve<CsobPrtc02PosTerminalFactory>();
            var terminal = factory.Create(moduleSettings);
            // The resolved service is not kept; the override makes it take the terminal just
            // created instead of one the container would build.
            host.Container.Resolve<PosTerminalService>(new DependencyOverride(typeof(IPosTerminal), terminal));
            // The terminal is returned so a test can reach its inner connection, as the last test
            // does to dispose it.
            return (host, moduleSettings, terminal);
        }

        /// <summary>Espresso and halušky, two of each: 18.80 paid by card.</summary>
        private static async Task<(Ticket Ticket, PreviewTicketClosingContext Context)> CloseByCardAsync(ProgramHost host)
        {
            var ticket = await host.OpenTicketAsync(1, 3);
            var card = await host.Container.Resolve<IPaymentTypeManager>().GetCreditCardAsync(ProgramHost.None);
            // The payment covers the whole rounded netto total, 18.80, which the fakes show as
            // 1880 taken from their funds or as "18.8" in a command.
            ticket.Payments.Add(TicketPayment.Create(card, ticket.TotalAmountNettoRounded));

            var context = new PreviewTicketClosingContext(ticket);
            // The publish is awaited, so every subscriber, including one that talks to the device,
            // has finished before IsClosingCancelled is read below.
            await Task.Run(() => host.Container.Resolve<IEventAggregator>().GetEvent<PreviewTicketClosingEvent>().Publish(context));
            // When the closing was cancelled, the open ticket is returned unchanged, which lets
            // tests assert that IsClosed is false.
            if (!context.IsClosingCancelled)
                ticket = await host.Container.Resolve<ITicketManager>().CloseAsync(ticket, ProgramHost.None);
            return (ticket, context);
        }

        [Fact]
        public async Task AnUnknownProtocolStopsTheStart()
        {
            var host = await ProgramHost.StartAsync();

            // Initialize throws synchronously, and the rejected name and version both appear in
            // the message.
            var error = Assert.Throws<InvalidOperationException>(() => host.Modules.Initialize<PosTerminalModule>(("Active", "true"), ("Protocol:Name", "Unknown"), ("Protocol:Version", "2")));

            Assert.Equal("POS Terminal protocol 'Unknown' in version 2 is not supported.", error.Message);
        }

        [Fact]
        public async Task PrintecChargesTheCardAndTheTicketCloses()
        {
            // Funds are counted in hundredths, the same unit as the 1880 the ticket charges.
            using (var device = new FakePrintecTerminal { AvailableFunds = 10000 })
            {
                var host = await StartAsync("Printec", Serial.Append(("SerialPort:PortName", device.PortName)).ToArray());

                var (ticket, context) = await CloseByCardAsync(host);

                Assert.False(context.IsClosingCancelled, context.CancellationReason);
                Assert.True(ticket.IsClosed);
                // 10000 minus the 1880 charged leaves 8120.
                Assert.Equal(10000UL - 1880, device.AvailableFunds);
            }
        }

        [Fact]
        public async Task FirstDataDeclinesPastTheFundsAndTheClosingIsCancelled()
        {
            // 1000 is below the 1880 needed, so the fake declines.
            using (var device = new FakeFirstDataTerminal { AvailableFunds = 1000 })
            {
                var host = await StartAsync("FirstData", Serial.Append(("SerialPort:PortName", device.PortName)).ToArray());

                var (ticket, context) = await CloseByCardAsync(host);

                Assert.True(context.IsClosingCancelled);
                // The terminal's own text follows this fixed prefix.
                Assert.StartsWith("Uzatvorenie účtu bolo prerušené platobným terminálom: ", context.CancellationReason);
                Assert.False(ticket.IsClosed);
                // A decline leaves the funds untouched.
                Assert.Equal(1000UL, device.AvailableFunds);
            }
        }

        [Fact]
        public async Task DranonixEcr2PaysOverTheSerialLineAndADeclineCancelsTheClosing()
        {
            // The module opens one end of the virtual pair and the fake answers on the other.
            using (var ports = new VirtualSerialPorts())
            using (var device = new FakeEcr2Terminal(ports.DevicePort))
            {
                var host = await StartAsync("DranonixEcr2", Serial.Append(("SerialPort:PortName", ports.AppPort)).ToArray());

                Assert.False((await CloseByCardAsync(host)).Context.IsClosingCancelled);

                // The same host and device are reused, so only this flag separates the paid
                // closing from the cancelled one.
                device.Decline = true;
                Assert.True((await CloseByCardAsync(host)).Context.IsClosingCancelled);
            }
        }

        [Fact]
        public async Task CalveTecPaysThroughTheFiscalPrintersTerminal()
        {
            using (var device = new FakeCalveTecPrinter())
            {
                // This terminal is reached over TCP, so no serial settings are passed.
                var host = await StartAsync("CalveTec", ("Protocol:Communication", "TcpIp"), ("TcpIp:HostName", device.Host), ("TcpIp:Port", device.Port.ToString()));

                var (ticket, context) = await CloseByCardAsync(host);

                Assert.False(context.IsClosingCancelled, context.CancellationReason);
                Assert.True(ticket.IsClosed);
                // The amount is sent as 18.8, without the trailing zero.
                Assert.Contains("FTCARDSTART18.8", device.Commands);
            }
        }

        [Fact]
        public async Task BririBexPaysAndItsScreenClosesTheBatchWithThatPayment()
        {
            using (var device = new FakeAxaTerminal(0))
            {
                var (host, settings, _) = await StartWithScreenAsync("BririBex", ("Transport:IpAddress", "127.0.0.1"), ("Transport:Port", device.Port.ToString()),
                    ("Session:CashRegisterDeviceId", "POS001"), ("Session:PosTerminalDeviceId", "TIL001"), ("Printing:PrintClosures", "true"));

                var (ticket, context) = await CloseByCardAsync(host);

                Assert.True(ticket.IsClosed, context.CancellationReason);

                // The screen as its view gets it, on a terminal made from the same settings.
                var brariVoSettings = new BrariVoSettings(settings);
                // A second terminal is bound from the same settings, the way the screen's view
                // builds one, and is handed to the view model along with the print settings.
                var configuration = new AxaTerminalConfiguration();
                brariVoSettings.BindTo(configuration);
                var screen = host.Container.Resolve<AxaTerminalViewModel>(
                    new DependencyOverride<AxaTerminal>(AxaTerminal.Create(configuration, NullLoggerFactory.Instance)),
                    new DependencyOverride<BrariVoPrintSettings>(brariVoSettings.Printing));
                await screen.ClosureCommand.Execute();

                Assert.Contains("Uzávierka terminálu bola úspešne vykonaná.", host.Operator.Toasts);
                // With PrintClosures on, the printed closure includes the 18.80 paid above.
                Assert.Contains(host.PrinterJobs, j => j.Payload.ToString().Contains("18.80"));
            }
        }

        [Fact]
        public async Task CsobPrtc02PaysCancelsThePaymentOfAFailedClosingAndADeclineCancelsTheClosing()
        {
            using (var device = new FakePrtc02Terminal())
            {
                var (host, _, terminal) = await StartWithScreenAsync("CsobPrtc02", ("Transport:IpAddress", "127.0.0.1"), ("Transport:Port", device.Port.ToString()), ("Transport:AckTimeoutSeconds", "5"),
                    ("Session:CashRegisterDeviceId", "POS001"), ("Session:PosTerminalDeviceId", "TIL001"), ("Session:DeviceResponseTimeoutSeconds", "10"));

                // The first closing must succeed so that a payment exists to cancel.
                var paid = (await CloseByCardAsync(host)).Ticket;
                Assert.True(paid.IsClosed);

                // A closing that fails afterwards cancels the payment; a second cancel finds none and is told.
                var failed = host.Container.Resolve<IEventAggregator>().GetEvent<TicketClosingFailedEvent>();
                // The first failure cancels the payment quietly; the second finds no transaction,
                // and the fake's answer reaches the operator as the only notification.
                await Task.Run(() => failed.Publish(new TicketClosingFailedContext(paid, null)));
                Assert.Empty(host.Operator.Notifications);
                await Task.Run(() => failed.Publish(new TicketClosingFailedContext(paid, null)));
                Assert.Equal("Transaction not found", Assert.Single(host.Operator.Notifications).Content);

                // A nonzero result makes the fake decline, and its message ends the cancellation
                // reason.
                device.Result = 1;
                device.Message = "Card declined";
                var (ticket, context) = await CloseByCardAsync(host);
                Assert.False(ticket.IsClosed);
                Assert.EndsWith("Card declined", context.CancellationReason);

                // The terminal keeps its connection open; closed, the fake's reader ends with it.
                ((IDisposable)terminal.GetType().GetField("terminal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(terminal)).Dispose();
            }
        }

    }
}
