/*
 * Tests run the Printec, FirstData and Prtc02 terminal protocols over a SerialTransport on a
 * SerialPort to a fake serial terminal. Each fake approves a sale while its available funds cover
 * it, and it declines it afterwards. Each protocol gets its own response message type, and each
 * gets the command converter that frames it.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.PosTerminal;
using CyroRex.PosTerminal.Models;
using CyroRex.PosTerminal.Protocols.FirstData.Models;
using CyroRex.PosTerminal.Protocols.Prtc02;
using CyroRex.PosTerminal.Protocols.Prtc02.Models;
using CyroRex.PosTerminal.Protocols.Printec.Models;
using CyroRex.PosTerminal.Transport;
using FakeDevices.Terminals;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using FirstDataTerminal = CyroRex.PosTerminal.Protocols.FirstData.Terminal;
using PrintecTerminal = CyroRex.PosTerminal.Protocols.Printec.Terminal;

namespace Devices.Tests.Terminals
{
    public sealed class TerminalTests
    {
        /// <summary>
        /// Each read makes a new source that cancels after 20 seconds, so every call gets a fresh
        /// deadline of its own.
        /// </summary>
        private static CancellationToken Timeout => new CancellationTokenSource(TimeSpan.FromSeconds(20)).Token;

        /// <summary>
        /// Builds the transport that all three protocol terminals take. It opens a SerialPort at
        /// 9600 baud on the fake's port name, and the converter turns commands into frames and
        /// replies into messages.
        /// </summary>
        private static SerialTransport<TMessage> Transport<TMessage>(ICommandConverter<TMessage> converter, FakeSerialTerminal fake)
            where TMessage : Message =>
            new SerialTransport<TMessage>(converter, new SerialPort(fake.PortName, 9600), NullLoggerFactory.Instance);

        [Fact]
        public async Task PrintecSaleIsApprovedForTheRequestedAmountAndDeclinedPastTheFunds()
        {
            using (var fake = new FakePrintecTerminal { AvailableFunds = 2000 })
            {
                var terminal = new PrintecTerminal(Transport(new SerialCommandConverter<PrintecResponseMessage>(), fake));

                // 1250 fits the funds of 2000 and is approved, which leaves 750. The second sale
                // of 1250 is then declined.
                var approved = await terminal.SaleAsync(1250, Timeout);
                Assert.True(approved.Result.Value.IsSuccess());
                Assert.Equal(1250ul, approved.TransactionAmount);
                Assert.False(string.IsNullOrEmpty(approved.AuthorizationCode));

                var declined = await terminal.SaleAsync(1250, Timeout);
                Assert.Equal(CyroRex.PosTerminal.Protocols.Printec.Models.TransactionAuthorizationStatus.DeclinedByAuthorizationCentral, declined.Result);
                Assert.Null(declined.AuthorizationCode);
            }
        }

        [Fact]
        public async Task ReplyWithABadChecksumIsRefusedAndTheResentOneIsTaken()
        {
            using (var fake = new FakePrintecTerminal { CorruptNextReply = true })
            {
                var terminal = new PrintecTerminal(Transport(new SerialCommandConverter<PrintecResponseMessage>(), fake));

                // The first reply fails its checksum, so the sale's result comes from the reply
                // the fake sends again.
                Assert.Equal(990ul, (await terminal.SaleAsync(990, Timeout)).TransactionAmount);
            }
        }

        [Fact]
        public async Task FirstDataSaleIsApprovedWithinTheFundsAndDeclinedPastThem()
        {
            using (var fake = new FakeFirstDataTerminal { AvailableFunds = 2000 })
            {
                var terminal = new FirstDataTerminal(Transport(new SerialCommandConverter<FirstDataResponseMessage>(), fake));

                var approved = await terminal.SaleAsync(1250, Timeout);
                Assert.True(approved.Result.IsSuccess());
                Assert.NotNull(approved.AuthorizationCode);

                Assert.Equal(CyroRex.PosTerminal.Protocols.FirstData.Models.TransactionAuthorizationStatus.Declined, (await terminal.SaleAsync(1250, Timeout)).Result);
            }
        }

        [Fact]
        public async Task Prtc02CardPaymentInASessionIsApprovedWithinTheFundsAndDeclinedPastThem()
        {
            using (var fake = new FakePrtc02SerialTerminal { AvailableFunds = 2000 })
            {
                // Prtc02 frames carry a data length, so it uses DataLengthSerialCommandConverter
                // rather than SerialCommandConverter.
                var terminal = new Prtc02Terminal(Transport(new DataLengthSerialCommandConverter<Prtc02ResponseMessage>(), fake));
                var header = new Prtc02SessionPacketHeader("POS001", 1234, 7, 1);

                Assert.Equal(ResponseErrorCode.SessionStartOk, (await terminal.StartSessionAsync(header, Timeout)).ResponseCode);

                // The assignment keeps the advanced header, so each request in the session uses
                // the next one. The task id given is echoed back.
                var approved = await terminal.CardPaymentAsync(1250, null, null, "00001", null, header = header.Next(), Timeout);
                Assert.Equal(TransactionResult.Success, approved.OverallResult);
                Assert.Equal("00001", approved.TaskId);
                Assert.NotNull(approved.TransactionId);

                // This sale comes after 1250 of the 2000 is used, so the same amount is declined.
                var declined = await terminal.CardPaymentAsync(1250, null, null, "00002", null, header = header.Next(), Timeout);
                Assert.Equal(TransactionResult.Declined, declined.OverallResult);

                Assert.Equal(TransactionResult.Success, (await terminal.FinishSessionAsync(header.Next(), Timeout)).OverallResult);
            }
        }
    }
}
