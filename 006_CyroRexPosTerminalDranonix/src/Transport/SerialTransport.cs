/*
 * Supplies the byte-level operations that TransportBase needs on top of a SerialPort. The port's
 * synchronous calls are wrapped in completed tasks or, for reads, in a thread-pool task.
 * EnsureConnectionOpenedAsync opens the port lazily. The caller decides through the constructor
 * flag whether disposing this transport also disposes the port.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace CyroRex.PosTerminal.Dranonix.Transport
{
    /// <summary>
    /// Runs the handshake of <see cref="TransportBase"/> over a serial port, opened on first use.
    /// </summary>
    internal sealed class SerialTransport : TransportBase
    {
        private readonly SerialPort serialPort;
        /// <summary>
        /// When false, disposing the port is left to whoever passed it in.
        /// </summary>
        private readonly bool disposeSerialPortAtTheEnd;

        public SerialTransport(SerialPort serialPort, bool disposeSerialPortAtTheEnd, Encoding encoding, ILoggerFactory loggerFactory)
            : base(encoding, loggerFactory)
        {
            this.serialPort = serialPort ?? throw new ArgumentNullException(nameof(serialPort));
            this.disposeSerialPortAtTheEnd = disposeSerialPortAtTheEnd;
        }

        protected override Task EnsureConnectionOpenedAsync()
        {
            // IsOpen is checked first because SerialPort.Open throws on a port that is already
            // open.
            if (!this.serialPort.IsOpen)
            {
                this.serialPort.Open();
            }

            return Task.CompletedTask;
        }

        protected override Task WriteByteAsync(byte b)
        {
            return this.WriteBytesAsync(new[] { b });
        }

        protected override Task WriteBytesAsync(byte[] bytes)
        {
            this.serialPort.Write(bytes, 0, bytes.Length);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The port throws <see cref="TimeoutException"/> when no byte comes in time.
        /// </summary>
        protected override Task<byte> ReadByteAsync(int timeoutMs)
        {
            // ReadTimeout is set inside each call, so every read uses its own caller's wait. The
            // blocking ReadByte runs on the thread pool, so the caller can await it.
            return Task.Run(() =>
            {
                this.serialPort.ReadTimeout = timeoutMs;
                return (byte)this.serialPort.ReadByte();
            });
        }

        protected override Task<byte[]> ReadBytesAsync(CancellationToken cancellationToken)
        {
            // Reads only what the port has already buffered. The array is trimmed to count in case
            // Read returns fewer bytes than BytesToRead reported.
            var buffer = new byte[this.serialPort.BytesToRead];
            var count = this.serialPort.Read(buffer, 0, buffer.Length);
            Array.Resize(ref buffer, count);
            return Task.FromResult(buffer);
        }

        protected override bool IsDataToReadAvailable()
        {
            return this.serialPort.BytesToRead > 0;
        }

        protected override void Dispose(bool disposing)
        {
            // The port is disposed only on an explicit Dispose, and only when the constructor flag
            // asked for it; the base class is disposed in every case.
            if (disposing && this.disposeSerialPortAtTheEnd)
            {
                this.serialPort.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
