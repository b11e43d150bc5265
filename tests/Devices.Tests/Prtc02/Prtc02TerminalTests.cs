/*
 * Tests run a Prtc02Terminal against a FakePrtc02Terminal listening on a loopback port, with a new
 * device and terminal for each test. Every operation takes an IObserver<ProgressMessage> and a
 * cancellation token. The Progress observer records each message, the error and completion, so
 * tests can check what the terminal showed. Switches on the device (CorruptNextReply, BusyOnce,
 * Result, ResponseCode, Message) are set before a call to make it misbehave or refuse. The outcome
 * is then read from the returned result or from the CommandFailedException thrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.PosTerminal.Prtc02;
using CyroRex.PosTerminal.Prtc02.Models;
using FakeDevices.Prtc02;
using Xunit;

namespace Devices.Tests.Prtc02
{
    public sealed class Prtc02TerminalTests : IDisposable
    {
        /// <summary>
        /// Created as a field initializer so its Port is known when the constructor builds the
        /// endpoint.
        /// </summary>
        private readonly FakePrtc02Terminal device = new FakePrtc02Terminal();
        private readonly Prtc02Terminal terminal;
        /// <summary>
        /// One observer serves every call in a test, so its messages, error and completion
        /// accumulate across calls.
        /// </summary>
        private readonly Progress progress = new Progress();
        private readonly CancellationToken none = CancellationToken.None;

        public Prtc02TerminalTests()
        {
            // The session configuration carries the two identifiers, and the transport only needs
            // the endpoint of the device.
            terminal = new Prtc02Terminal(new Prtc02TerminalConfiguration(
                new Prtc02TerminalSessionConfiguration("POS001", "TIL001"),
                new Prtc02TerminalTransportConfiguration(new IPEndPoint(IPAddress.Loopback, device.Port))));
        }

        public void Dispose()
        {
            terminal.Dispose();
            device.Dispose();
        }

        [Fact]
        public async Task PaymentIsApprovedForTheRequestedAmountAndShowsTheTerminalsProgress()
        {
            var result = await terminal.PaymentAsync(progress, 12550, none, variableSymbol: "2024001");

            Assert.Equal(OperationResult.Success, result.Result);
            Assert.Equal(12550UL, result.Amount);
            Assert.Equal("2024001", result.VariableSymbol);
            Assert.Equal(CardType.Pay, result.CardType);
            Assert.NotNull(result.TransactionId);
            // A single payment yields exactly one progress message, the info text asking for the
            // card. It is compared after Trim so surrounding spaces don't count. Completed shows
            // the observer was also told the operation ended.
            Assert.Equal("Insert card", Assert.IsType<InfoProgressMessage>(Assert.Single(progress.Messages)).TextToDisplay.ToString().Trim());
            Assert.True(progress.Completed);
        }

        [Fact]
        public async Task ReplyWithABadChecksumIsRefusedAndReadAgain()
        {
            device.CorruptNextReply = true;

            // The corrupt reply never reaches the caller: a Success code means the terminal
            // refused it and read again.
            Assert.Equal(ResponseErrorCode.Success, (await terminal.LineCheckAsync(progress, none)).Code);
        }

        [Fact]
        public async Task BusyTerminalIsCheckedAgainBeforeTheNextRequest()
        {
            device.BusyOnce = true;

            // A busy device makes the call fail with a TransportException instead of a result.
            await Assert.ThrowsAsync<TransportException>(() => terminal.LineCheckAsync(progress, none));

            // The same terminal succeeds on the next call, so the busy state does not stick to the
            // connection.
            Assert.Equal(ResponseErrorCode.Success, (await terminal.LineCheckAsync(progress, none)).Code);
        }

        [Fact]
        public async Task LastPaymentIsCancelledByItsTransactionId()
        {
            var payment = await terminal.PaymentAsync(progress, 990, none);

            // The cancellation names the payment by the TransactionId it returned, together with
            // the same amount of 990.
            var result = await terminal.CancelLastPaymentAsync(progress, 990, payment.TransactionId, "1", none);

            Assert.Equal(payment.TransactionId, result.TransactionId);
            Assert.Equal(ResponseErrorCode.Success, result.Code);
            // After the cancel the debit count is back to 0, so the cancelled payment no longer
            // counts.
            Assert.Equal(0, (await terminal.SubtotalsAsync(progress, none)).Counters.Items[0].DebitCount);
        }

        [Fact]
        public async Task RefundIsApproved()
        {
            var result = await terminal.RefundAsync(progress, 500, "7", none);

            Assert.Equal(OperationResult.Success, result.Result);
            Assert.Equal(CardInterface.Chip, result.CardInterface);
            Assert.NotEmpty(result.TransactionId);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task SubtotalsAndClosureCountThePaymentsSinceTheLastClosure(bool cardOnly)
        {
            await terminal.PaymentAsync(progress, 1000, none);
            await terminal.PaymentAsync(progress, 250, none);
            await terminal.RefundAsync(progress, 100, null, none);

            var subtotals = cardOnly ? await terminal.CardSubtotalsAsync(progress, none) : await terminal.SubtotalsAsync(progress, none);
            var closure = cardOnly ? await terminal.CardClosureAsync(progress, none) : await terminal.ClosureAsync(progress, none);
            // Read after the closure to show the closure resets the counters.
            var afterClosure = await terminal.SubtotalsAsync(progress, none);

            foreach (var totals in new[] { subtotals, closure })
            {
                var item = Assert.Single(totals.Counters.Items);
                // Comparing one tuple reports all five counter fields in a single failure message.
                Assert.Equal(("D", 2, 1250UL, 1, 100UL), (item.Id, item.DebitCount, item.DebitAmount, item.CreditCount, item.CreditAmount));
                Assert.Equal(ResponseErrorCode.Success, totals.Code);
            }

            Assert.Equal(0, afterClosure.Counters.Items[0].Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task LineCheckSucceeds(bool cardOnly)
        {
            var result = cardOnly ? await terminal.CardLineCheckAsync(progress, none) : await terminal.LineCheckAsync(progress, none);

            Assert.Equal(ResponseErrorCode.Success, result.Code);
        }

        [Fact]
        public async Task DeclinedPaymentThrowsWithTheTerminalsMessageAndANewSessionWorksAfterIt()
        {
            // Result 1 makes the device decline, and Message is carried into the exception text.
            device.Result = 1;
            device.Message = "Insufficient funds";

            var error = await Assert.ThrowsAsync<CommandFailedException>(() => terminal.PaymentAsync(progress, 12550, none));

            Assert.Equal(OperationResult.Declined, error.Result.Result);
            Assert.Equal("Insufficient funds", error.Message);
            // The same exception is also passed to the observer's OnError, so a screen watching
            // progress sees the failure.
            Assert.Same(error, progress.Error);
            // Clearing the switch and paying again on the same terminal shows a declined session
            // does not block the next one.
            device.Result = 0;
            Assert.Equal(12550UL, (await terminal.PaymentAsync(progress, 12550, none)).Amount);
        }

        [Fact]
        public async Task FailedCommandThrowsWithTheTerminalsResponseCode()
        {
            // Result 9 maps to OperationResult.Error, and ResponseCode is reported back as the
            // result's code.
            device.Result = 9;
            device.ResponseCode = (int)ResponseErrorCode.CommunicationErrorWithBankHost;
            device.Message = "Host unreachable";

            var error = await Assert.ThrowsAsync<CommandFailedException>(() => terminal.ClosureAsync(progress, none));

            Assert.Equal(OperationResult.Error, error.Result.Result);
            // For a closure, the result carried by the exception is a TotalsResult, so its
            // response code can be read from it.
            Assert.Equal(ResponseErrorCode.CommunicationErrorWithBankHost, Assert.IsType<TotalsResult>(error.Result).Code);
        }

        /// <summary>
        /// Records what an operation reports, in order, so tests can check the messages, the error
        /// instance and completion afterwards.
        /// </summary>
        private sealed class Progress : IObserver<ProgressMessage>
        {
            public List<ProgressMessage> Messages { get; } = new List<ProgressMessage>();

            public Exception Error { get; private set; }

            public bool Completed { get; private set; }

            public void OnNext(ProgressMessage value) => Messages.Add(value);

            public void OnError(Exception error) => Error = error;

            public void OnCompleted() => Completed = true;
        }
    }
}
