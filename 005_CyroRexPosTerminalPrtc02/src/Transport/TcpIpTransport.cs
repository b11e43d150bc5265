/*
 * Carries request and response packets between this program and the payment device over one
 * TcpClient, using single control bytes for handshakes. SendAsync connects on first use, sends a
 * one-byte connection check until one succeeds, and then writes the request, resending it after
 * each NACK up to three attempts. ReadAsync must follow on the already connected client: each
 * attempt reads a fixed minimum number of bytes to learn the packet's full length, reads the rest,
 * parses it and answers with ACK, and a failed attempt is answered with NACK so the device can
 * resend. The client and the connectionChecked flag are the state shared between calls.
 */
using Microsoft.Extensions.Logging;
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal.Prtc02.Transport
{
    internal sealed class TcpIpTransport : ITransport
    {
        /// <summary>
        /// Used for both directions: up to three writes of one request, and up to three read
        /// attempts for one response.
        /// </summary>
        private const int MessageTransferMaxAttempts = 3;

        private const byte ConnectionCheckRequest = 0x05; // ENQ

        private const byte ConnectionCheckAccepted = 0x06; // ACK

        private const byte ConnectionCheckBusy = 0x1B; // ESC

        /// <summary>
        /// Same byte value as ConnectionCheckAccepted; this program also sends it in ReadOnceAsync
        /// to confirm a parsed response.
        /// </summary>
        private const byte MessageTransferAccepted = 0x06; // ACK

        /// <summary>
        /// Received from the device, it means the request should be written again; sent by
        /// ReadAsync, it asks the device to resend its response.
        /// </summary>
        private const byte MessageTransferRefused = 0x15; // NACK

        private readonly IPEndPoint ipEndpoint;
        private readonly TcpClient client;
        private readonly TimeSpan ackTimeout;
        /// <summary>
        /// Cleared after every new connect and set only after a successful check; a failed check
        /// leaves it false, so the next SendAsync checks again.
        /// </summary>
        private bool connectionChecked;

        private readonly ILogger logger;

        private readonly Encoding encoding;

        public TcpIpTransport(Encoding encoding, IPEndPoint ipEndpoint, TimeSpan ackTimeout, ILoggerFactory loggerFactory)
        {
            this.logger = (loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory))).CreateLogger<TcpIpTransport>();
            this.encoding = encoding;
            this.ackTimeout = ackTimeout;
            this.ipEndpoint = ipEndpoint;
            // The client is only created here; connecting waits until the first SendAsync.
            this.client = new TcpClient();
        }

        // Public interface

        public async Task SendAsync(RequestPacket request, CancellationToken cancellationToken)
        {
            // Connect only when not connected, and check until the check succeeds; later sends
            // reuse the open, checked connection without a new check.
            if (!this.client.Connected)
            {
                this.logger.LogDebug("Opening TCP/IP connection with {ipEndpoint}", this.ipEndpoint);
                // This overload takes no token, so cancellationToken has no effect on the connect
                // step.
                await client.ConnectAsync(this.ipEndpoint.Address, this.ipEndpoint.Port).ConfigureAwait(false);
                this.connectionChecked = false;
            }

            if (!this.connectionChecked)
            {
                await ConnectionCheckAsync(cancellationToken).ConfigureAwait(false);
                this.connectionChecked = true;
            }

            await SendRequestPacketAsync(request, cancellationToken).ConfigureAwait(false);
        }

        private async Task ConnectionCheckAsync(CancellationToken cancellationToken)
        {
            this.logger.LogDebug("Sending connection check.");

            NetworkStream stream = this.client.GetStream();
            await stream.WriteByteAsync(ConnectionCheckRequest, cancellationToken).ConfigureAwait(false);

            // The reply gets its own token that cancels after ackTimeout, independent of the
            // caller's cancellationToken.
            var ackCancellation = new CancellationTokenSource(this.ackTimeout);
            byte ackResponse = await stream.ReadByteAsync(ackCancellation.Token).ConfigureAwait(false);
            // Exactly one reply byte is read: ACK passes, ESC means busy, and any other byte is a
            // rejection; both rejections throw TransportException.
            switch (ackResponse)
            {
                case ConnectionCheckAccepted:
                    this.logger.LogDebug("Connection accepted from device.");
                    break;
                case ConnectionCheckBusy:
                    throw new TransportException("Device rejected connection check and idicated busy state (processing another request)");
                default:
                    throw new TransportException("Device rejected connection check.");
            }
        }

        private async Task SendRequestPacketAsync(RequestPacket requestPacket, CancellationToken cancellationToken)
        {
            if (requestPacket == null)
            {
                throw new ArgumentNullException(nameof(requestPacket));
            }


            LogPacket(requestPacket);

            // Built once, and the same array is written again on each attempt.
            byte[] command = requestPacket.GetCommandBytes();
            NetworkStream stream = client.GetStream();

            // Example: replies NACK, then ACK mean two writes and a return; three NACKs mean three
            // writes and the exception after the loop.
            for (int attempt = 0; attempt < MessageTransferMaxAttempts; attempt++)
            {
                this.logger.LogDebug("Sending {commandLength} byte(s) to device: hex='{command}' decoded='{commandStr}'.", command.Length, command, this.encoding.GetString(command), attempt + 1, MessageTransferMaxAttempts);

                await stream.WriteAsync(command, cancellationToken).ConfigureAwait(false);

                CancellationTokenSource ackCancellation = new CancellationTokenSource(ackTimeout);

                byte ackResponse = await stream.ReadByteAsync(ackCancellation.Token).ConfigureAwait(false);

                switch (ackResponse)
                {
                    case MessageTransferAccepted:
                        this.logger.LogDebug("Request accepted by payment terminal (ACK received, attempt {attempt}/{maxAttempts}).", attempt + 1, MessageTransferMaxAttempts);
                        return;
                    case MessageTransferRefused:
                        this.logger.LogDebug("Request refused by payment terminal. (Attempt {attempt}/{maxAttempts})", attempt + 1, MessageTransferMaxAttempts);
                        break;
                    default:
                        // Any byte other than ACK or NACK ends the send at once, without using the
                        // remaining attempts.
                        throw new TransportException("Unexpected response from device.");
                }
            }

            throw new TransportException("Device is not accepted request message transfer.");
        }

        private void LogPacket(PacketBase packet)
        {
            // Returns early so the header and data strings are built only when debug logging is
            // on.
            if (!logger.IsEnabled(LogLevel.Debug))
            {
                return;
            }

            string commandStr;
            // The header's command byte is read as a request or response enum depending on the
            // packet type; a value missing from the enum prints as its number.
            if (packet is RequestPacket)
            {
                commandStr = ((RequestCommandId)packet.Header.Command).ToString();
            }
            else if (packet is ResponsePacket)
            {
                commandStr = ((ResponseCommandId)packet.Header.Command).ToString();
            }
            else
            {
                throw new NotSupportedException();
            }


            // Each data entry is shown as its key as a character, the key's numeric code, and its
            // value.
            string dataStr = packet.Data.Count == 0 ? "(empty)" : string.Join(", ", packet.Data.Select(i => $"'{(char)i.Key}' ({i.Key}) = {i.Value}"));

            logger.LogDebug(@"{packetType}:
  protocol name: {procolName}
  protocol version: {protocolVersion}
  command: {commandStr} ({commandId})
  subcommand: {subcommand}
  source id: {sourceId}
  destination id: {destinationId}
  session id: {sessionId}
  packet id: {packetId}
  data: {data}", packet.GetType().Name, packet.Header.ProtocolName.ToString(), packet.Header.ProtocolVersion.ToString(), commandStr, packet.Header.Command.ToString(), packet.Header.Subcommand.ToString(), packet.Header.SourceId.ToString(), packet.Header.DestinationId.ToString(), packet.Header.SessionId.ToString(), packet.Header.PacketId.ToString(), dataStr);
            
        }

        public async Task<ResponsePacket> ReadAsync(CancellationToken cancellationToken)
        {
            // Reading needs the connection opened by SendAsync, so a response can only be read
            // after a request has been sent.
            if (!client.Connected)
            {
                throw new InvalidOperationException("Client connection is not opened.");
            }


            Exception? responseTransferError = null;

            NetworkStream stream = client.GetStream();
            // Attempts run from 1 to 3; after a failure the last error is kept, and NACK is sent
            // only when another attempt follows.
            for (int attempt = 1; attempt <= MessageTransferMaxAttempts; attempt++)
            {
                this.logger.LogDebug("Reading response (attempt {attempt}/{maxAttempts})", attempt, MessageTransferMaxAttempts);

                try
                {
                    return await ReadOnceAsync(cancellationToken).ConfigureAwait(true);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Attempt {attempt}/{maxAttempts}: Response transfer failed.", attempt, MessageTransferMaxAttempts);
                    responseTransferError = ex;
                    if (attempt < MessageTransferMaxAttempts)
                    {
                        stream.WriteByte(MessageTransferRefused);
                    }
                }
            }

            // Reached after three failed attempts; the last failure becomes the inner exception.
            throw new InvalidOperationException("Device response message cannot be retrieved.", responseTransferError);
        }

        private async Task<ResponsePacket> ReadOnceAsync(CancellationToken cancellationToken)
        {
            const int minResponseLength = ResponsePacket.MinLength;
            byte[] buffer = new byte[minResponseLength];

            this.logger.LogDebug("Reading partial device response (at least {minResponseLength} bytes).", minResponseLength);

            NetworkStream stream = this.client.GetStream();

            int firstBytesReadLength = 0;
            // Loops because one read may return fewer bytes than asked for; a return of 0 means
            // the stream has ended, leaving the rest of the buffer zero.
            while (firstBytesReadLength < minResponseLength)
            {
                int bytesRead = await stream.ReadAsync(buffer, firstBytesReadLength, minResponseLength - firstBytesReadLength, cancellationToken).ConfigureAwait(false);
                if (bytesRead == 0)
                {
                    break;
                }

                firstBytesReadLength += bytesRead;
            }

            // The total length is taken from the first MinLength bytes; if it cannot be found, the
            // TransportException counts as a failed attempt in ReadAsync.
            if (!ResponsePacket.TryGetTotalResponseLength(buffer, this.encoding, out int totalResponseLength))
            {
                this.logger.LogError("Response length could not be determined. Received buffer: {buffer}", buffer);
                throw new TransportException("Response length could not be determined.");
            }

            // Example: with 20 bytes read and a total length of 35, the buffer grows to 35 and 15
            // more bytes are read starting at offset 20; a total of 20 or less reads nothing more.
            int additionalBytesToRead = totalResponseLength - firstBytesReadLength;
            if (additionalBytesToRead > 0)
            {
                this.logger.LogDebug("Total response length determined from partial response is {responseLength}, remaining bytes to read: {additionalBytesToRead}. Partial response: {buffer}. Reading remaining bytes to receive complete response.", totalResponseLength, additionalBytesToRead, buffer);

                Array.Resize(ref buffer, totalResponseLength);

                int additionalBytesReadLength = 0;
                while (additionalBytesReadLength < additionalBytesToRead)
                {
                    int bytesRead = await stream.ReadAsync(buffer, firstBytesReadLength + additionalBytesReadLength, additionalBytesToRead - additionalBytesReadLength, cancellationToken).ConfigureAwait(false);
                    if (bytesRead == 0)
                    {
                        break;
                    }

                    additionalBytesReadLength += bytesRead;
                }

                // The stream ended before the full packet arrived.
                if (additionalBytesReadLength != additionalBytesToRead)
                {
                    throw new TransportException("Could not read response from stream, less than minumum response length was received.");
                }
            }


            // Only a warning: any extra bytes stay in the stream and are seen by the next read.
            if (stream.DataAvailable)
            {
                this.logger.LogWarning("After reading all expected bytes, stream indicates that more data is available.");
            }

            this.logger.LogDebug("Response received: hex='{bytes}' decoded='{str}'", buffer, this.encoding.GetString(buffer));

            // Parsing comes before the ACK, so if FromBytes throws, no ACK is sent and ReadAsync
            // answers the failure with NACK.
            var packet = ResponsePacket.FromBytes(buffer, this.encoding);

            this.logger.LogDebug("Response successfully parsed. Sending accepted (ACK) signal to device.");
            await stream.WriteByteAsync(MessageTransferAccepted, cancellationToken).ConfigureAwait(false);

            LogPacket(packet);

            return packet;
        }

        #region IDisposable Support

        private bool disposedValue = false; // Aby rozpoznat nadbytečná volání

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Disposing the TcpClient closes the connection; the flag makes repeated calls
                // no-ops.
                if (disposing)
                {
                    client.Dispose();
                }
                

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
