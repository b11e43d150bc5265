/*
 * Exposes payment-terminal operations (card payment, merchant return, cash withdrawal, cancelling
 * the last operation, subtotals and closure) as async methods over a serial or TCP/IP transport
 * chosen at construction. Each public method builds a command object and passes it to
 * ExecuteAsync. ExecuteAsync has the command write itself into a request packet, sends that packet
 * over the transport, and has the same command turn the response packet into its typed result. The
 * transport is the one shared resource: it is created once in the constructor and released through
 * Dispose.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using CyroRex.PosTerminal.Dranonix.Transport;

namespace CyroRex.PosTerminal.Dranonix
{
    public sealed class ECR2PaymentTerminal : IDisposable
    {
        /// <summary>
        /// Every command goes through this one channel; it is assigned only in the constructor and
        /// disposed in Dispose.
        /// </summary>
        private readonly ITransport transport;

        /// <summary>
        /// Makes repeated Dispose calls no-ops, so the transport is disposed at most once.
        /// </summary>
        private bool disposedValue;

        public ECR2PaymentTerminal(ECR2PaymentTerminalConfiguration configuration, ILoggerFactory loggerFactory)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            // Only SerialPort and TcpIp are handled; any other value throws, so a constructed
            // terminal always has a transport.
            if (configuration.TransportType == TransportType.SerialPort)
            {
                var serialPort = configuration.SerialTransport.CreateSerialPort();

                // The port is created here and handed over with disposeSerialPortAtTheEnd set to
                // true; this class keeps no reference to it and never disposes it directly.
                this.transport = new SerialTransport(
                    serialPort,
                    disposeSerialPortAtTheEnd: true,
                    encoding: configuration.Encoding,
                    loggerFactory);
            }
            else if (configuration.TransportType == TransportType.TcpIp)
            {
                IPEndPoint endpoint = configuration.TcpIp.CreateIPEndPoint();

                this.transport = new TcpIpTransport(
                    endpoint,
                    encoding: configuration.Encoding,
                    loggerFactory);
            }
            else
            {
                throw new NotImplementedException("Unknown transport type.");
            }
        }

        public Task<CardPaymentResult> CardPaymentAsync(
            decimal amount,
            CancellationToken cancellationToken,
            decimal cashBackAmount = 0m,
            string variableSymbol = null
            )
        {
            // When callers omit them, cashBackAmount is 0m and variableSymbol is null, and both
            // are passed to the command unchanged.
            var command = new CardPaymentCommand(amount, cashBackAmount, variableSymbol);

            return this.ExecuteAsync(command, cancellationToken);
        }

        public Task<CardPaymentResult> MerchantReturnAsync(
            decimal amount,
            CancellationToken cancellationToken,
            string variableSymbol = null,
            bool dynamicCurrencyConversion = false
            )
        {
            var command = new MerchantReturnCommand(amount, variableSymbol, dynamicCurrencyConversion);

            return this.ExecuteAsync(command, cancellationToken);
        }

        public Task<CashWithdrawalResult> CashWithdrawalAsync(
            decimal amount,
            CancellationToken cancellationToken)
        {
            var command = new CashWithdrawalCommand(amount);

            return this.ExecuteAsync(command, cancellationToken);
        }

        public Task<LastOperationCancellationResult> LastOperationCancellationAsync(
            decimal amount,
            CancellationToken cancellationToken)
        {
            var command = new LastOperationCancellationCommand(amount);

            return this.ExecuteAsync(command, cancellationToken);
        }

        public Task<ClosureResult> SubTotalsAsync(
            CancellationToken cancellationToken)
        {
            var command = new SubTotalsCommand();

            return this.ExecuteAsync(command, cancellationToken);
        }

        public Task<ClosureResult> ClosureAsync(
            CancellationToken cancellationToken)
        {
            var command = new ClosureCommand();

            return this.ExecuteAsync(command, cancellationToken);
        }

        private async Task<TResponse> ExecuteAsync<TResponse>(ICommand<TResponse> command, CancellationToken cancellationToken)
        {
            // Invariant culture is passed so any formatting done by the builder does not depend on
            // the current thread's culture.
            var builder = new RequestPacketBuilder(CultureInfo.InvariantCulture);
            // The command must fill the builder before Build is called, or the packet would lack
            // the command's fields.
            command.BindTo(builder);

            var requestPacket = builder.Build();

            // The caller's token is forwarded to the transport, and ConfigureAwait(false) keeps
            // the continuation off the caller's synchronization context.
            ResponsePacket responsePacket = await this.transport.ExecuteAsync(requestPacket, cancellationToken).ConfigureAwait(false);

            // The command that built the request also parses the reply, which fixes the result
            // type for each operation.
            return command.ProcessResponse(responsePacket);
        }

        /// <summary>
        /// Implementation of <see cref="IDisposable"/>.
        /// </summary>
        /// <param name="disposing">If true, <see cref="IDisposable.Dispose"/> was called on the <see cref="ECR2PaymentTerminal"/> object.</param>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                // Only the public Dispose calls this, always with disposing set to true.
                if (disposing)
                {
                    this.transport.Dispose();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);

            // There is nothing left for a finalizer to do once the transport has been disposed.
            GC.SuppressFinalize(this);
        }
    }
}
