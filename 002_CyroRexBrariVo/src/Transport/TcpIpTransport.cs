/*
 * Connects over TCP to the configured endpoint and exchanges request and response packets using
 * single-byte ACK/NAK handshakes. Sending writes the encoded packet, then waits a limited time for
 * one reply byte and resends on anything but ACK. Reading first pulls a fixed-size prefix, asks
 * ResponsePacket for the total frame length, reads the remainder and parses it, answering NAK to
 * get a bad frame resent and ACK once one parses. OpenAsync must succeed before SendAsync or
 * ReadAsync, and all of them share the one client, which Close, Dispose or a failed connect reset
 * to null.
 */
using Microsoft.Extensions.Logging;
using CyroRex.BrariVo.Configuration;
using CyroRex.BrariVo.Models;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.BrariVo.Transport
{
    internal class TcpIpTransport : ITransport, IDisposable
    {
        /// <summary>
        /// Null means not connected: SendAsync and ReadAsync refuse to run while it is null, and
        /// OpenAsync creates it.
        /// </summary>
        private TcpClient tcpClient;
        private readonly Encoding encoding;
        private readonly IPEndPoint iPEndPoint;
        /// <summary>
        /// The send loop runs while the retry count is at most this value, so a command is written
        /// up to four times: the first attempt plus three resends.
        /// </summary>
        private const int SendCommandMaxRetryCount = 3;
        private readonly ILogger logger;
        /// <summary>
        /// A response is read up to four times, with a NAK sent before each of the three rereads.
        /// </summary>
        private const int ReadCommandMaxRetryCount = 3;
        /// <summary>
        /// Applies to each write on its own, so a command that is resent four times can wait up to
        /// about twelve seconds in total.
        /// </summary>
        private const int AckTimeoutInSeconds = 3;
        private bool disposedValue;

        public TcpIpTransport(AxaTerminalTransportConfiguration configuration, ILoggerFactory loggerFactory)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            this.encoding = configuration.Encoding;
            this.iPEndPoint = configuration.IPEndPoint;
            this.logger = loggerFactory.CreateLogger<TcpIpTransport>();
        }

        public async Task OpenAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A second call reuses the existing client, so opening is idempotent until Close or
            // Dispose clears the field.
            if (this.tcpClient != null)
            {
                return;
            }

            this.tcpClient = new TcpClient();

            try
            {
                logger.LogDebug("Connection to the POS terminal on IP address {ipAddress} and port {port}.", this.iPEndPoint.Address, this.iPEndPoint.Port);
                await this.tcpClient.ConnectAsync(this.iPEndPoint.Address, this.iPEndPoint.Port);
                logger.LogDebug("Connected successfuly.");
            }
            catch (SocketException ex)
            {
                logger.LogError(ex, "Connection failed.");
                // Clearing the field lets a later OpenAsync retry with a fresh client, and keeps
                // SendAsync and ReadAsync rejecting calls in the meantime.
                this.tcpClient.Dispose();
                this.tcpClient = null;
                throw new AxaTerminalTransportException($"The POS terminal cannot be reached on address '{this.iPEndPoint.Address}:{this.iPEndPoint.Port}'.", ex);
            }
        }

        public Task SendAsync(RequestPacket requestPacket, CancellationToken cancellationToken)
        {
            if (requestPacket == null)
            {
                throw new ArgumentNullException(nameof(requestPacket));
            }

            if (this.tcpClient == null)
            {
                throw new InvalidOperationException("The transport connection is not opened.");
            }
            
            // Encoded once; the same bytes are written again on every resend.
            byte[] command = requestPacket.GetBytes(this.encoding);
            var stream = this.tcpClient.GetStream();

            // The task is returned without being awaited, so a null packet or a closed connection
            // throws directly from the call, not from the returned task.
            return SendCommandAndReceiveAckAsync(stream, command, cancellationToken);
        }

        public Task<ResponsePacket> ReadAsync(CancellationToken cancellationToken)
        {
            if (this.tcpClient == null)
            {
                throw new InvalidOperationException("The transport connection is not opened.");
            }

            var stream = this.tcpClient.GetStream();

            return ReadResponseAndSendAckAsync(stream, cancellationToken);
        }

        public void Close()
        {
            // Leaves disposedValue unset, so the instance can be opened again after Close.
            this.tcpClient?.Close();
            this.tcpClient?.Dispose();
            this.tcpClient = null;
        }

        private async Task SendCommandAndReceiveAckAsync(Stream stream, byte[] command, CancellationToken cancellationToken)
        {
            int cmdRetryCount = 0;
            do
            {
                logger.LogDebug("Sending command {cmd}", command);
                await stream.WriteAsync(command, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                // A new timer is started for each attempt after its write completes, and it is
                // linked with the caller's token so that either one cancels the wait for the reply
                // byte.
                CancellationTokenSource timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(AckTimeoutInSeconds));
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken);

                byte cmdResponse;
                try
                {
                    cmdResponse = await stream.ReadByteAsync(cts.Token).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (OperationCanceledException ex) when (timeoutCts.IsCancellationRequested)
                {
                    // The filter reaches here only when the timer fired; if the caller cancelled,
                    // the original exception passes through unchanged.
                    string msg = $"Operation has been cancelled because ACK confirmation was not received from device after {AckTimeoutInSeconds} seconds.";
                    logger.LogError(ex, msg);
                    throw new OperationCanceledException(msg, ex, timeoutCts.Token);
                }

                // NAK and every other byte are handled the same way: the failure is logged and the
                // command is resent.
                if (cmdResponse == (byte)CyroRexControlCharacter.ACK)
                {
                    logger.LogDebug("Received ACK byte from device.");
                    return;
                }
                else if (cmdResponse == (byte)CyroRexControlCharacter.NAK)
                {
                    logger.LogWarning("Received NAK byte from device. Proceeding to resend command (retry count: {retryCount} of {maxRetryCount})", cmdRetryCount + 1, SendCommandMaxRetryCount);
                }
                else
                {
                    logger.LogWarning("Unknown device response {cmdResponse}. Proceeding to resend command (retry count: {retryCount} of {maxRetryCount}).", cmdResponse, cmdRetryCount + 1, SendCommandMaxRetryCount);
                }

                cmdRetryCount++;
            }
            while (cmdRetryCount <= SendCommandMaxRetryCount);

            // Reached after the fourth write got no ACK.
            throw new InvalidOperationException($"Command was not accepted after {SendCommandMaxRetryCount} attempts.");
        }

        private async Task<ResponsePacket> ReadResponseAndSendAckAsync(Stream stream, CancellationToken cancellationToken)
        {
            int retryCount = 0;
            ResponsePacket response;
            while (true)
            {
                try
                {
                    // Only InvalidOperationException, the type ReadResponseOnceAsync uses for bad
                    // or short frames, causes a retry; cancellation and I/O errors propagate
                    // without a NAK.
                    response = await ReadResponseOnceAsync(stream, cancellationToken).ConfigureAwait(false);
                    break;
                }
                catch (InvalidOperationException ex)
                {
                    // Checked before writing NAK, so after the last failed attempt the device gets
                    // neither NAK nor ACK.
                    if (retryCount == ReadCommandMaxRetryCount)
                    {
                        throw new InvalidOperationException($"Command response could not be processed after {ReadCommandMaxRetryCount} attempts.", ex);
                    }

                    logger.LogWarning(ex, "Attempt {retryCount} of {maxRetryCounts} response processing failed. Sending NAK byte to device, to receive the message again.", retryCount, ReadCommandMaxRetryCount);
                    await stream.WriteByteAsync((byte)CyroRexControlCharacter.NAK, cancellationToken).ConfigureAwait(false);
                    retryCount++;
                }
            }

            logger.LogDebug("Sending ACK byte to POS terminal device");
            // ACK goes out only after a frame has parsed successfully.
            await stream.WriteByteAsync((byte)CyroRexControlCharacter.ACK, cancellationToken).ConfigureAwait(false);

            return response;
        }

        private async Task<ResponsePacket> ReadResponseOnceAsync(Stream stream, CancellationToken cancellationToken)
        {
            int minResponseLength = ResponsePacket.MinResponseLength;
            var buffer = new byte[minResponseLength];

            logger.LogDebug("Reading partial device response (at least {minResponseLength} bytes).", minResponseLength);
            // A single read may return fewer bytes than asked for, so the loop below keeps reading
            // until the prefix is full or the stream returns 0 at its end; any unread tail of the
            // buffer stays zero.
            int readBytesCount = await stream.ReadAsync(buffer, 0, minResponseLength, cancellationToken).ConfigureAwait(false);
            int chunk;
            while (readBytesCount < minResponseLength && (chunk = await stream.ReadAsync(buffer, readBytesCount, minResponseLength - readBytesCount, cancellationToken).ConfigureAwait(false)) > 0)
            {
                readBytesCount += chunk;
            }

            if (!ResponsePacket.TryParseResponseTotalLength(buffer, this.encoding, out int totalResponseLength))
            {
                logger.LogError("Response length could not be determined. Received buffer: {buffer}", buffer);
                throw new InvalidOperationException("Response length could not be determined.");
            }

            // For example, if 10 prefix bytes were read and the frame length is 25, the buffer
            // grows to 25 and 15 more bytes are read into positions 10 to 24. If the length is at
            // most what was read, nothing more is read and the whole prefix buffer is parsed.
            int additionalBytesToRead = totalResponseLength - readBytesCount;
            if (additionalBytesToRead > 0)
            {
                logger.LogDebug("Total response length determined from partial response is {responseLength}, additional bytes to read: {additionalBytesToRead}. Partial response: {buffer}. Reading remaining bytes to receive complete response.", totalResponseLength, additionalBytesToRead, buffer);
                // Array.Resize copies the bytes already read into the larger array, so the later
                // reads append after them.
                Array.Resize<byte>(ref buffer, totalResponseLength);

                int remainingBytesReadCount = 0;
                while (remainingBytesReadCount < additionalBytesToRead && (chunk = await stream.ReadAsync(buffer, readBytesCount + remainingBytesReadCount, additionalBytesToRead - remainingBytesReadCount, cancellationToken).ConfigureAwait(false)) > 0)
                {
                    remainingBytesReadCount += chunk;
                }
                // The stream ended before the frame was complete; this exception makes the caller
                // send a NAK and read again.
                if (remainingBytesReadCount != additionalBytesToRead)
                {
                    throw new InvalidOperationException("Could not read response from stream, less than minumum response length was received.");
                }
            }

            try
            {
                logger.LogInformation("Response from device received: {cmd}", buffer);
                var response = ResponsePacket.FromBytes(buffer, this.encoding);
                logger.LogDebug("Response with command {command} parsed successfuly.", response.ResponseCommandId);

                return response;
            }
            catch (Exception ex)
            {
                logger.LogError("Response from device could not be parsed. Response: {buffer}", buffer);
                // Any parse error is wrapped as InvalidOperationException so that the retry loop
                // treats it like a malformed frame and asks for a resend.
                throw new InvalidOperationException("Response could not be parsed.", ex);
            }
        }

        /// <summary>
        /// The client is disposed only when called from Dispose; the flag makes any further calls
        /// do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.tcpClient?.Dispose();
                }

                tcpClient = null;
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // After this, OpenAsync could still create a new client, because only Dispose(bool)
            // checks disposedValue.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
