/*
 * Runs one request/response exchange with a device over a byte link, using single control bytes
 * for handshaking and leaving the raw reads, writes and connection opening to subclasses.
 * ExecuteAsync drives a fixed sequence. It sends <ENQ> and expects <ACK>, then sends the command
 * and retries if the device answers <NAK>. It then waits for the device's own <ENQ> and answers
 * <ACK>, and gathers bytes until a ResponsePacket parses. It acknowledges that packet and expects
 * <EOT>. The encoding, logger and disposed flag are shared by every step.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal.Dranonix.Transport
{
    /// <summary>
    /// Subclasses supply the byte I/O. The catch blocks here treat a TimeoutException or
    /// OperationCanceledException from ReadByteAsync as "no reply from device".
    /// </summary>
    internal abstract class TransportBase : ITransport, IDisposable
    {
        /// <summary>
        /// Set once by Dispose. It is checked only when ExecuteAsync starts, not during an exchange
        /// already running.
        /// </summary>
        private bool disposedValue;

        protected readonly ILogger logger;
        /// <summary>
        /// Used both to build the command bytes and to parse and log the response, so both
        /// directions share one text encoding.
        /// </summary>
        private readonly Encoding encoding;

        /// <summary>
        /// Caps both the request sends refused with &lt;NAK&gt; and the response reads that fail to
        /// parse.
        /// </summary>
        private const int MessageTransferMaxAttempts = 3;
        private const int ResponseTimeoutInMilliseconds = 5000;
        /// <summary>
        /// Added to the normal response window when waiting for the device to begin its reply,
        /// giving 60000 + 5000 = 65000 ms in total.
        /// </summary>
        private const int MaxTransactionTimeoutInMilliseconds = 60000;

        private const byte ConnectionCheckRequest = 0x05;   // <ENQ>
        private const byte MessageTransferAccepted = 0x06;  // <ACK>
        private const byte MessageTransferRefused = 0x15;   // <NAK>
        private const byte MessageTransferCompleted = 0x04; // <EOT>

        protected abstract Task EnsureConnectionOpenedAsync();

        protected abstract Task WriteByteAsync(byte b);
        protected abstract Task WriteBytesAsync(byte[] bytes);

        protected abstract Task<byte> ReadByteAsync(int timeoutMs);
        protected abstract Task<byte[]> ReadBytesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Polled by ReadResponseMessageOnceAsync. When it returns false, that loop pauses instead
        /// of calling ReadBytesAsync.
        /// </summary>
        protected abstract bool IsDataToReadAvailable();

        public TransportBase(Encoding encoding, ILoggerFactory loggerFactory)
        {
            if (loggerFactory == null)
                throw new ArgumentNullException(nameof(loggerFactory));
            logger = loggerFactory.CreateLogger<SerialTransport>();
            this.encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
        }

        /// <summary>
        /// The order matters: each step expects the device to be in the state the previous step
        /// left it in. The token is checked here and inside the send and receive loops, but it is
        /// not passed to the single-byte handshake reads.
        /// </summary>
        public async Task<ResponsePacket> ExecuteAsync(RequestPacket packet, CancellationToken cancellationToken)
        {
            if (packet == null)
                throw new ArgumentNullException(nameof(packet));

            ThrowIfDisposed();

            cancellationToken.ThrowIfCancellationRequested();

            // Must run before any write, since every following step talks to the link directly.
            await EnsureConnectionOpenedAsync().ConfigureAwait(false);

            await InitiateConnectionCheckAsync().ConfigureAwait(false);

            var command = packet.GetCommandBytes(encoding);

            await SendRequestMessageAsync(command, cancellationToken).ConfigureAwait(false);

            // Once the request is accepted, the device announces its response with its own <ENQ>
            // before sending any data.
            await WaitForConnectionCheckRequestFromDeviceAsync().ConfigureAwait(false);

            var response = await ReadResponseMessageAsync(cancellationToken).ConfigureAwait(false);

            return response;
        }

        /// <summary>
        /// Any reply byte other than &lt;ACK&gt; counts as a rejection, &lt;NAK&gt; included. A
        /// timeout or cancellation is rethrown as InvalidOperationException with the cause kept as
        /// inner exception.
        /// </summary>
        private async Task InitiateConnectionCheckAsync()
        {
            logger.LogDebug("Initiating connection check.");
            await WriteByteAsync(ConnectionCheckRequest);   // writing <ENQ> (0x05)

            byte connectionRequestResponse;
            try
            {
                connectionRequestResponse = await ReadByteAsync(ResponseTimeoutInMilliseconds).ConfigureAwait(false);    // waiting for <ACK> (0x06)
            }
            catch (TimeoutException ex)
            {
                throw new InvalidOperationException("Device did not respond to connection check.", ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new InvalidOperationException("Device did not respond to connection check.", ex);
            }

            if (connectionRequestResponse != MessageTransferAccepted)
            {
                throw new InvalidOperationException("Device rejected connection check.");
            }

            logger.LogDebug("Connection check accepted from device.");
        }

        /// <summary>
        /// Example: if the replies are &lt;NAK&gt;, &lt;NAK&gt;, &lt;ACK&gt;, the method returns on
        /// attempt 3. If the replies are three &lt;NAK&gt;s, the loop ends and the final throw
        /// runs. A timeout from ReadByteAsync is not caught here, so it reaches the caller
        /// unchanged.
        /// </summary>
        private async Task SendRequestMessageAsync(byte[] command, CancellationToken cancellationToken)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            for (var attempt = 1; attempt <= MessageTransferMaxAttempts; attempt++)
            {
                cancellationToken.ThrowIfCancellationRequested();

                logger.LogDebug(
                    "Sending request (attempt {attemptNumber} of {attemptCount}); HEX: '{hex}', str: {str}",
                    attempt,
                    MessageTransferMaxAttempts,
                    BitConverter.ToString(command),
                    encoding.GetString(command));

                await WriteBytesAsync(command).ConfigureAwait(false);
                var messageTransferResponse = await ReadByteAsync(ResponseTimeoutInMilliseconds).ConfigureAwait(false);

                switch (messageTransferResponse)
                {
                    case MessageTransferAccepted:   // <ACK>
                        logger.LogDebug("Request (attempt {attemptNumber} of {attemptCount}) accepted!", attempt, MessageTransferMaxAttempts);
                        return;     // OK; done
                    case MessageTransferRefused:    // <NAK>
                        logger.LogDebug("Request (attempt {attemptNumber} of {attemptCount}) refused. Proceeding to send request again.", attempt, MessageTransferMaxAttempts);
                        // try again
                        break;
                    default:
                        // Any byte other than <ACK> or <NAK> stops the exchange at once, with no
                        // further attempts.
                        throw new InvalidOperationException($"Unexpected response from device. Expected <ACK> or <NAK>, received <{messageTransferResponse}d>.");
                }
            }

            throw new InvalidOperationException($"Device is not accepted request message transfer after {MessageTransferMaxAttempts} attempt(s).");
        }

        /// <summary>
        /// The wait is one read, so the device must reply within 65000 ms. Only a timeout is
        /// wrapped here; an unexpected byte throws directly.
        /// </summary>
        private async Task WaitForConnectionCheckRequestFromDeviceAsync()
        {
            try
            {
                const int intraOperationMaxTimeout = MaxTransactionTimeoutInMilliseconds
                                                   + ResponseTimeoutInMilliseconds;

                var connectionCheckResponse = await ReadByteAsync(intraOperationMaxTimeout).ConfigureAwait(false);

                if (connectionCheckResponse != ConnectionCheckRequest)  // expecting connection check request '0x05' (5)
                {
                    throw new InvalidOperationException($"Unexpected data from device received. Expected connection check request ({ConnectionCheckRequest}), got {connectionCheckResponse}.");
                }
            }
            catch (TimeoutException ex)
            {
                throw new InvalidOperationException("Device did not respond to connection check.", ex);
            }

            // This <ACK> is what permits the device to start sending the response message.
            await WriteByteAsync(MessageTransferAccepted).ConfigureAwait(false);    // confirm connection check request with '0x06' (6)

            logger.LogDebug("Connection request from device confirmed.");
        }

        /// <summary>
        /// Handle response message reading and parsing and manage repeating atempts.
        /// </summary>
        /// <remarks>
        /// If response message is invalid it then sends Negativa answer 'refuse message transfer' (<NAK/>).
        /// Expecting that device send the same message again.
        /// If refusing response is accepted by device, then device responds with message transfer request (<ENQ/>) again.
        /// </remarks>
        private async Task<ResponsePacket> ReadResponseMessageAsync(CancellationToken cancellationToken)
        {
            // Example: a parse failure or bad <EOT> on attempt 1 sends <NAK>, and attempt 2 reads
            // the whole message again. A failure on attempt 3 skips the first catch and is wrapped
            // by the last one.
            for (var attempt = 1; attempt <= MessageTransferMaxAttempts; attempt++)
            {
                this.logger.LogDebug("Receiving response (attempt {attemptNumber} of {attemptCount})", attempt, MessageTransferMaxAttempts);

                try
                {
                    var response = await ReadResponseMessageOnceAsync(cancellationToken).ConfigureAwait(false); // invoke complete response message reading and parsing

                    return response;
                }
                catch (Exception ex) when (attempt < MessageTransferMaxAttempts && !(ex is OperationCanceledException))
                {
                    this.logger.LogError(ex, "Response message could not be parsed (attempt {attemptNumber} of {attemptCount}). Sending 'message transfer refused' signal to device to receive message again.", attempt, MessageTransferMaxAttempts);

                    // waiting device to send message again

                    await WriteByteAsync(MessageTransferRefused).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Device response message cannot be retrieved.", ex);
                }
            }

            throw new InvalidOperationException("Device response message cannot be retrieved.");
        }

        private async Task<ResponsePacket> ReadResponseMessageOnceAsync(CancellationToken cancellationToken)
        {
            // A new buffer each attempt, so bytes from a refused message are not carried into the
            // retry. Chunks from several reads are joined here, and parsing is retried on the
            // whole buffer after each chunk.
            var buffer = new List<byte>();

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (IsDataToReadAvailable())
                {
                    var bytesToRead = await ReadBytesAsync(cancellationToken).ConfigureAwait(false);
                    logger.LogDebug("{bytesToRead} byte(s) received from device (total {totalLength} byte(s) received), {hex}", bytesToRead.Length, buffer.Count, BitConverter.ToString(bytesToRead));

                    buffer.AddRange(bytesToRead);

                    // A false result keeps the loop reading. The loop has no timeout of its own
                    // and ends only on a parse, an exception or cancellation.
                    if (ResponsePacket.TryParse(buffer, encoding, out var response))
                    {
                        // handle response and exit

                        logger.LogDebug("Response message received from device; Sending 'message transfer accepted' signal to device. Bytes count: {bytesCount}; {hex}", buffer.Count, BitConverter.ToString(buffer.ToArray()));
                        // The device must answer this <ACK> with <EOT>. Any other byte throws,
                        // which the caller counts as a failed attempt.
                        await WriteByteAsync(MessageTransferAccepted).ConfigureAwait(false);   // sending '<ACK>'

                        var eot = await ReadByteAsync(ResponseTimeoutInMilliseconds).ConfigureAwait(false);  // expecting '<EOT>'
                        if (eot != MessageTransferCompleted)
                            throw new InvalidOperationException($"EOT (0x04) byte expected, received 0x{eot:X2}");

                        return response;
                    }
                }
                else // no data
                {
                    // Blocks the current thread for 300 ms between polls while no data is pending.
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// Only marks the instance as disposed, and a second call does nothing. Subclasses can
        /// override this to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        private void ThrowIfDisposed()
        {
            // Guards only the start of ExecuteAsync.
            if (disposedValue) throw new ObjectDisposedException("Transport is already disposed.");
        }
    }
}
