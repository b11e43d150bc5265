/*
 * Runs the CyroRex.BrariVo AxaTerminal client against a FakeAxaTerminal on a free loopback port.
 * xUnit builds a new instance of the class for each test, so every test gets its own terminal and
 * device, and disposes both afterwards. Each test sets device properties such as DeclineCode,
 * ValueOptions or SplitReplies first, to make the fake decline, ask a question or split its
 * packets. It then awaits one terminal operation with an Observer that records every progress
 * message, completion and error. Amounts are passed in hundredths: the fake reports 1250 as 12.50
 * in its totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Devices.Tests.AxaTerminal
{
    // Inside the namespace, so that AxaTerminal names the terminal class, not this namespace.
    using CyroRex.BrariVo;
    using CyroRex.BrariVo.Configuration;
    using CyroRex.BrariVo.Models;
    using FakeDevices.AxaTerminal;

    public sealed class AxaTerminalTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, and the fake exposes the port it
        /// actually got as Port, which the constructor passes to CreateTerminal.
        /// </summary>
        private readonly FakeAxaTerminal device = new FakeAxaTerminal(0);
        private readonly Observer observer = new Observer();
        private readonly AxaTerminal terminal;

        public AxaTerminalTests()
        {
            terminal = CreateTerminal(device.Port);
        }

        public void Dispose()
        {
            terminal.Dispose();
            device.Dispose();
        }

        private static AxaTerminal CreateTerminal(int port)
        {
            var configuration = new AxaTerminalConfiguration();
            // Only the endpoint is set; every other configuration value keeps its default.
            configuration.Transport.IPEndPoint = new IPEndPoint(IPAddress.Loopback, port);
            return AxaTerminal.Create(configuration, NullLoggerFactory.Instance);
        }

        [Fact]
        public async Task PaymentIsApprovedForTheRequestedAmount()
        {
            var response = await terminal.PaymentAsync(1250, observer, CancellationToken.None);

            Assert.True(response.IsSuccess);
            Assert.Equal(TransactionType.Sale, response.TransactionType);
            Assert.Equal(1250, response.Amount);
            Assert.NotNull(response.AuthorizationApprovalCode);
        }

        [Fact]
        public async Task PaymentIsReadWhenTheReplyArrivesInPieces()
        {
            // The fake then writes each packet in 20-byte pieces with 20 ms pauses between them,
            // so this test passes only if the client assembles a packet from several reads.
            device.SplitReplies = true;

            var response = await terminal.PaymentAsync(1250, observer, CancellationToken.None);

            Assert.True(response.IsSuccess);
            Assert.Equal(1250, response.Amount);
        }

        [Fact]
        public async Task RefundIsApprovedForTheRequestedAmount()
        {
            var response = await terminal.RefundAsync(300, observer, CancellationToken.None);

            Assert.Equal(TransactionType.Refund, response.TransactionType);
            Assert.Equal(300, response.Amount);
        }

        [Fact]
        public async Task StornoVoidsTheLastPayment()
        {
            var payment = await terminal.PaymentAsync(990, observer, CancellationToken.None);

            // The fake answers a storno with 012 unless its amount equals the last sale's and the
            // given approval code matches that sale's, so both must be 990 and the code from the
            // payment.
            var storno = await terminal.StornoAsync(990, observer, CancellationToken.None, payment.AuthorizationApprovalCode);

            Assert.Equal(TransactionType.Storno, storno.TransactionType);
            Assert.Equal(990, storno.Amount);
        }

        [Fact]
        public async Task SubtotalsAddUpPaymentsAndRefunds()
        {
            await terminal.PaymentAsync(1250, observer, CancellationToken.None);
            await terminal.PaymentAsync(500, observer, CancellationToken.None);
            await terminal.RefundAsync(300, observer, CancellationToken.None);

            var response = await terminal.SubtotalsAsync(observer, CancellationToken.None);

            Assert.True(response.TryGetTotalsPos(out var totals));
            var value = totals.SalesReports.Single().Categories.Single().Value;
            // The fake sums its batch as 1250 + 500 = 1750 hundredths over 2 sales, giving 17.50,
            // and 300 over 1 refund, giving 3.00. Its totals text holds a single Batch with a
            // single Cards line, which is why Single() is used twice.
            Assert.Equal((2, 17.50m, 1, 3.00m), (value.SalesCount, value.SalesAmount, value.RefundCount, value.RefundAmount));
        }

        [Fact]
        public async Task ClosureReportsTheBatch()
        {
            await terminal.PaymentAsync(1250, observer, CancellationToken.None);

            var closure = await terminal.ClosureAsync(observer, CancellationToken.None);

            Assert.Equal(TransactionType.Closure, closure.TransactionType);
            Assert.True(closure.TryGetTotalsServer(out var totals));
            // 1250 hundredths is reported as 12.50; the fake clears its batch after the closure
            // reply, but no later test shares this device.
            Assert.Equal(12.50m, totals.SalesReports[0].Categories[0].Value.SalesAmount);
        }

        [Fact]
        public async Task LineConnectionTestSucceeds()
        {
            var response = await terminal.LineConnectionTestAsync(observer, CancellationToken.None);

            // A line test is neither a sale, refund, storno, subtotals nor closure, so the fake
            // sends only code 000 with the text Approved.
            Assert.Equal(TransactionType.LineConnectionTest, response.TransactionType);
            Assert.Equal("Approved", response.Text);
        }

        [Fact]
        public async Task DeclinedPaymentThrowsWithTheTerminalsAnswer()
        {
            // DeclineCode overrides the fake's response code for sales, refunds and stornos, and
            // it still sends the text Declined, which the test reads from the exception's
            // Response.
            device.DeclineCode = "051";

            var ex = await Assert.ThrowsAsync<AxaTerminalCommandException>(
                () => terminal.PaymentAsync(1250, observer, CancellationToken.None));

            Assert.Equal("051", (string)ex.ResponseCode);
            Assert.Equal("Declined", Assert.IsType<PaymentResponse>(ex.Response).Text);

            // The declined session was closed, so the next one runs on the same terminal.
            device.DeclineCode = null;
            Assert.True((await terminal.PaymentAsync(1250, observer, CancellationToken.None)).IsSuccess);
        }

        [Fact]
        public async Task ObserverGetsProgressMessagesAndAnswersValueRequest()
        {
            // With options set, the fake sends a value request after its Processing message and
            // waits for the chosen value; Choice 3 makes the Observer answer with 3.
            device.ValueOptions = "1;3;7";
            observer.Choice = 3;

            await terminal.PaymentAsync(1250, observer, CancellationToken.None);

            Assert.Equal(3, device.ChosenValue);
            // The order follows the fake: the Processing info, then the value request, then the
            // receipt info it sends only after approval, with print type ToCustomer.
            Assert.Collection(observer.Messages,
                m => Assert.Equal("Processing", Assert.IsType<InfoProgressMessage>(m).DisplayMessage),
                m => Assert.Equal(new[] { 1, 3, 7 }, Assert.IsType<ValueRequestProgressMessage>(m).GetOptionIds()),
                m => Assert.Equal(PrintType.ToCustomer, Assert.IsType<InfoProgressMessage>(m).PrintType));
            Assert.Equal(TransactionType.Sale, observer.Messages[2].TransactionType);
            Assert.True(observer.Completed);
        }

        [Fact]
        public async Task CancelledValueRequestDeclinesThePayment()
        {
            // Choice stays null, so the Observer cancels the request; the fake then leaves
            // ChosenValue null and answers code 017, and the payment throws.
            device.ValueOptions = "1;3";

            var ex = await Assert.ThrowsAsync<AxaTerminalCommandException>(
                () => terminal.PaymentAsync(1250, observer, CancellationToken.None));

            Assert.Null(device.ChosenValue);
            Assert.False(ex.Response.IsSuccess);
        }

        [Fact]
        public async Task UnreachableTerminalThrowsTransportException()
        {
            // Binding to port 0 and stopping at once leaves a port number with nothing listening
            // on it, so the terminal's connection attempt fails.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            using (var unreachable = CreateTerminal(port))
            {
                await Assert.ThrowsAsync<AxaTerminalTransportException>(
                    () => unreachable.LineConnectionTestAsync(observer, CancellationToken.None));
            }

            // The failure is checked twice: as the thrown exception and as the error reported
            // through OnError.
            Assert.IsType<AxaTerminalTransportException>(observer.Error);
        }

        /// <summary>
        /// Records every progress message in arrival order and answers each value request at once,
        /// with Choice when it is set and with Cancel when it is null.
        /// </summary>
        private sealed class Observer : IObserver<ProgressMessage>
        {
            public List<ProgressMessage> Messages { get; } = new List<ProgressMessage>();
            public int? Choice { get; set; }
            public bool Completed { get; private set; }
            public Exception Error { get; private set; }

            public void OnNext(ProgressMessage value)
            {
                Messages.Add(value);
                if (value is ValueRequestProgressMessage request)
                {
                    if (Choice is int choice)
                        request.SetResponse(choice);
                    else
                        request.Cancel();
                }
            }

            public void OnCompleted() => Completed = true;

            public void OnError(Exception error) => Error = error;
        }
    }
}
