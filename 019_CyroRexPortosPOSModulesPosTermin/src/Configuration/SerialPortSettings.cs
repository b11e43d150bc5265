/*
 * Describes serial port parameters bound from configuration and turns them into a System.IO.Ports
 * SerialPort or a StopBits value. Both paths use ParseStopBits to map the numeric stop-bit count
 * to the enum.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration
{
    using System;
    using System.IO.Ports;

    internal sealed class SerialPortSettings
    {
        public string PortName { get; set; }

        public int BaudRate { get; set; }

        public int DataBits { get; set; }

        public Parity Parity { get; set; }

        /// <summary>
        /// Kept as a number so configuration can give 1, 1.5 or 2, and ParseStopBits turns it into
        /// the enum.
        /// </summary>
        public float StopBits { get; set; }

        public Handshake FlowControl { get; set; }

        public StopBits GetStopBits() => ParseStopBits(this.StopBits);

        public SerialPort CreateSerialPort() => new SerialPort
        {
            PortName = this.PortName,
            BaudRate = this.BaudRate,
            DataBits = this.DataBits,
            Parity = this.Parity,
            StopBits = ParseStopBits(this.StopBits),
            Handshake = this.FlowControl,
        };

        /// <summary>
        /// Exact float comparison works because 1, 1.5 and 2 are exactly representable. Any other
        /// value, including 0, throws InvalidOperationException.
        /// </summary>
        private static StopBits ParseStopBits(float stopBitsFloat)
        {
            if (stopBitsFloat == 1)
            {
                return System.IO.Ports.StopBits.One;
            }
            else if (stopBitsFloat == 1.5f)
            {
                return System.IO.Ports.StopBits.OnePointFive;
            }
            else if (stopBitsFloat == 2)
            {
                return System.IO.Ports.StopBits.Two;
            }

            throw new InvalidOperationException("Unsupported stop bits value.");
        }
    }
}
