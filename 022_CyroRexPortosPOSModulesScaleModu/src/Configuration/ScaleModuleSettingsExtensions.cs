/*
 * Builds a SerialPort from the scale settings. Port name and baud rate are always applied, while
 * data bits, stop bits, parity and flow control are copied only when configured; otherwise the
 * SerialPort keeps its own defaults.
 */
using System;
using System.IO.Ports;

namespace CyroRex.Portos.POS.Modules.ScaleModule.Configuration
{
    internal static class ScaleModuleSettingsExtensions
    {
        public static SerialPort GetSerialPort(this ScaleModuleSettings self)
        {
            if (self is null) throw new ArgumentNullException(nameof(self));

            var serialPort = new SerialPort(self.PortName, self.BaudRate);

            if (self.DataBits.HasValue)
                serialPort.DataBits = self.DataBits.Value;

            if (self.StopBits.HasValue)
                serialPort.StopBits = ParseStopBits(self.StopBits.Value);

            if (self.Parity.HasValue)
                serialPort.Parity = self.Parity.Value;

            if (self.FlowControl.HasValue)
                serialPort.Handshake = self.FlowControl.Value;

            return serialPort;
        }

        /// <summary>
        /// Maps the configured number to the StopBits enum. Only 1, 1.5 and 2 are accepted;
        /// anything else, including 0, throws InvalidOperationException, so a bad setting fails
        /// device construction.
        /// </summary>
        private static StopBits ParseStopBits(float stopBitsFloat)
        {
            if (stopBitsFloat == 1)
                return StopBits.One;

            if (stopBitsFloat == 1.5)
                return StopBits.OnePointFive;

            if (stopBitsFloat == 2)
                return StopBits.Two;

            throw new InvalidOperationException("Unsupported stop bits value.");
        }
    }
}
