/*
 * Supplies the byte operations of TransportBase over a TcpClient to one fixed endpoint.
 * EnsureConnectionOpenedAsync connects with a fresh client whenever the current client is missing
 * or no longer connected. All reads and writes then go through that client's stream. Single-byte
 * reads wait for data by polling Available instead of blocking, and that polling is how their
 * timeout is enforced.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace CyroRex.PosTerminal.Dranonix.Transport
{
    /// <summary>
    /// Runs the handshake of <see cref="TransportBase"/> over TCP; the connection is opened on
    /// first use and again after it was lost.
    /// </summary>
    internal sealed class TcpIpTransport : TransportBase
    {
        /// <summary>
        /// ReadByteAsync rechecks Available at this interval, so a timeout is noticed roughly this
        /// much after it expires.
        /// </summary>
        private const int PollIntervalInMilliseconds = 10;

        private readonly IPEndPoint endpoint;
        private TcpClient client;

        public TcpIpTransport(IPEndPoint endpoint, Encoding encoding, ILoggerFactory loggerFactory)
            : base(encoding, loggerFactory)
        {
            this.endpoint = endpoint ?? throw new ArgumentNullException(nameof(endpoint));
        }

        protected override async Task EnsureConnectionOpenedAsync()
        {
            if (this.client != null && this.client.Connected)
            {
                return;
            }

            // The old client is disposed before a new one replaces it, which releases its socket.
            this.client?.Dispose();
            this.client = new TcpClient();
            await this.client.ConnectAsync(this.endpoint.Address, this.endpoint.Port).ConfigureAwait(false);
        }

        protected override Task WriteByteAsync(byte b)
        {
            return this.WriteBytesAsync(new[] { b });
        }

        protected override Task WriteBytesAsync(byte[] bytes)
        {
            return this.client.GetStream().WriteAsync(bytes, 0, bytes.Length);
        }

        protected override async Task<byte> ReadByteAsync(int timeoutMs)
        {
            var stopwatch = Stopwatch.StartNew();

            // Example: with timeoutMs 100, an idle link is checked about every 10 ms and throws
            // once 100 ms have passed; the first byte that arrives ends the wait at once.
            while (this.client.Available == 0)
            {
                if (stopwatch.ElapsedMilliseconds >= timeoutMs)
                {
                    throw new TimeoutException($"No data received from device within {timeoutMs} ms.");
                }

                await Task.Delay(PollIntervalInMilliseconds).ConfigureAwait(false);
            }

            return (byte)this.client.GetStream().ReadByte();
        }

        protected override async Task<byte[]> ReadBytesAsync(CancellationToken cancellationToken)
        {
            // Takes just the bytes that Available reports at this moment; count trims the buffer
            // if the stream returns fewer.
            var buffer = new byte[this.client.Available];
            var count = await this.client.GetStream().ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false);
            Array.Resize(ref buffer, count);
            return buffer;
        }

        protected override bool IsDataToReadAvailable()
        {
            return this.client.Available > 0;
        }

        protected override void Dispose(bool disposing)
        {
            // The client stays null until the first connection attempt, hence the null-conditional
            // call.
            if (disposing)
            {
                this.client?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
