/*
 * Provides a scale whose protocol sends a fixed three-byte command and skips the handshake, plus a
 * helper that builds a port with 9600 baud, 8 data bits, no parity and one stop bit.
 */
using Microsoft.Extensions.Logging;
using CyroRex.PosScale.Abstraction;
using System;
using System.IO.Ports;
using System.Threading;

namespace CyroRex.PosScale.Protocols.Nixdorf
{
    public sealed class NixdorfScale : ScaleBase
    {
        private readonly NixdorfScaleMeasureProtocol protocol;

        public NixdorfScale(ILoggerFactory loggerFactory, SerialPort serialPort)
            : base(loggerFactory, serialPort)
        {
            this.protocol = new NixdorfScaleMeasureProtocol();
        }

        public NixdorfScaleMeasureResult Measure(CancellationToken cancellationToken) =>
            Measure(protocol, cancellationToken);

        /// <summary>
        /// The returned port is not opened; ScaleBase.Measure opens it on first use.
        /// </summary>
        public static SerialPort CreateDefaultSerialPort(string portName)
        {
            if (string.IsNullOrWhiteSpace(portName))
            {
                throw new ArgumentException("Invalid serial port name.", nameof(portName));
            }

            return new SerialPort(portName)
            {
                BaudRate = 9600,
                DataBits = 8,
                Parity = Parity.None,
                StopBits = StopBits.One
            };
        }
    }
}
