/*
 * Tests drive an ECR2PaymentTerminal against a FakeEcr2Terminal, mostly over TCP on the loopback
 * address and once over a pair of virtual serial ports. The fake keeps running totals of the
 * operations since its last closure. It can also decline a payment or corrupt its next reply.
 * xUnit builds a new instance for each test, so every test starts with a fresh fake whose totals
 * are zero.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.PosTerminal.Dranonix;
using FakeDevices;
using FakeDevices.Dranonix;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Devices.Tests.Dranonix
{
    public sealed class ECR2PaymentTerminalTests : IDisposable
    {
        private readonly FakeEcr2Terminal device = new FakeEcr2Terminal();
        private readonly ECR2PaymentTerminal terminal;
        private readonly CancellationToken none = CancellationToken.None;

        public ECR2PaymentTerminalTests()
        {
            // TcpIp is chosen as the transport, so only the TcpIp settings are filled in. The port
            // is the one the fake listens on.
            var configuration = new ECR2PaymentTerminalConfiguration { TransportType = TransportType.TcpIp };
            configuration.TcpIp.IPAddress = IPAddress.Loopback;
            configuration.TcpIp.Port = device.Port;
            terminal = new ECR2PaymentTerminal(configuration, NullLoggerFactory.Instance);
        }

        public void Dispose()
        {
            terminal.Dispose();
            device.Dispose();
        }

        [Fact]
        public async Task CardPaymentIsAcceptedForTheRequestedAmount()
        {
            // 12.5 is shown with two decimals in the first response line. The variable symbol is
            // echoed back.
            var result = await terminal.CardPaymentAsync(12.5m, none, variableSymbol: "2024001");

            Assert.True(result.AcceptedByResponseTerminal);
            Assert.Equal("AMOUNT 12.50", result.Line1);
            Assert.Equal("2024001", result.VariableSymbol);
            Assert.Equal(PinTransactionMode.WithPin, result.PinTransaction);
            Assert.Equal(DateTime.Today, result.TransactionDateTime?.Date);
        }

        [Fact]
        public async Task DeclinedCardPaymentIsNotAccepted()
        {
            device.Decline = true;

            var result = await terminal.CardPaymentAsync(12.5m, none);

            Assert.False(result.AcceptedByResponseTerminal);
            Assert.Equal("DECLINED", result.ResponseMessage);
            // A declined payment adds nothing to the cashless count.
            Assert.Equal(0, (await terminal.SubTotalsAsync(none)).NumberOfCashlessTurnovers);
        }

        [Fact]
        public async Task ReplyWithABadChecksumIsRefusedAndReadAgain()
        {
            // The first reply fails its checksum. The terminal refuses it and reads the reply
            // again, so the payment still ends accepted.
            device.CorruptNextReply = true;

            Assert.True((await terminal.CardPaymentAsync(1m, none)).AcceptedByResponseTerminal);
        }

        [Fact]
        public async Task MerchantReturnIsAccepted()
        {
            var result = await terminal.MerchantReturnAsync(3m, none, "55");

            Assert.True(result.AcceptedByResponseTerminal);
            Assert.Equal("55", result.VariableSymbol);
        }

        [Fact]
        public async Task CashWithdrawalIsAccepted()
        {
            var result = await terminal.CashWithdrawalAsync(20m, none);

            Assert.Equal(1, result.ResponseTerminal);
            Assert.Equal(2812, result.CardExpiration);
            // A cash withdrawal is counted among cash turnovers, not cashless ones.
            Assert.Equal(20m, (await terminal.SubTotalsAsync(none)).AmountOfCashTurnovers);
        }

        [Fact]
        public async Task LastOperationIsCancelled()
        {
            await terminal.CardPaymentAsync(7.25m, none);

            var result = await terminal.LastOperationCancellationAsync(7.25m, none);

            Assert.Equal(1, result.ResponseTerminal);
            // The cancellation names the original amount and date, and it removes the payment, so
            // the cashless amount goes back to 0.
            Assert.Equal(7.25m, result.OrigTransAmount);
            Assert.Equal(DateTime.Today, result.DateOfOrigTransaction);
            Assert.Equal(0m, (await terminal.SubTotalsAsync(none)).AmountOfCashlessTurnovers);
        }

        [Fact]
        public async Task SubTotalsAndClosureSumTheOperationsSinceTheLastClosure()
        {
            await terminal.CardPaymentAsync(10m, none);
            await terminal.CardPaymentAsync(2.5m, none);
            await terminal.MerchantReturnAsync(1m, none);

            var subTotals = await terminal.SubTotalsAsync(none);
            var closure = await terminal.ClosureAsync(none);
            var afterClosure = await terminal.SubTotalsAsync(none);

            foreach (var totals in new[] { subTotals, closure })
            {
                Assert.True(totals.IsSuccess);
                // There are three operations. The merchant return subtracts from the amount, so 10
                // + 2.5 − 1 = 11.5.
                Assert.Equal((3, 11.5m), (totals.NumberOfCashlessTurnovers, totals.AmountOfCashlessTurnovers));
                Assert.Equal(DateTime.Today, totals.DateOfTransaction);
            }

            // The closure resets the totals, and the fake then reports the closure's date plus its
            // time of day as the previous closure.
            Assert.Equal((0, 0m), (afterClosure.NumberOfCashlessTurnovers, afterClosure.AmountOfCashlessTurnovers));
            Assert.Equal(closure.DateOfTransaction + closure.TimeOfTransaction?.TimeOfDay, afterClosure.DateOfPreviousClosure);
        }

        [Fact]
        public async Task CardPaymentRunsOverASerialPort()
        {
            // The fake holds the device end of the pair. The terminal opens the app end by its
            // name.
            using (var ports = new VirtualSerialPorts())
            using (var serialDevice = new FakeEcr2Terminal(ports.DevicePort))
            {
                var configuration = new ECR2PaymentTerminalConfiguration { TransportType = TransportType.SerialPort };
                configuration.SerialTransport.PortName = ports.AppPort;

                using (var serialTerminal = new ECR2PaymentTerminal(configuration, NullLoggerFactory.Instance))
                {
                    var result = await serialTerminal.CardPaymentAsync(1.99m, none);

                    Assert.True(result.AcceptedByResponseTerminal);
                    Assert.Equal("AMOUNT 1.99", result.Line1);
                }
            }
        }
    }
}
