/*
 * Adds byte-level read and write helpers to SerialPort, including a single-byte read with a
 * temporary timeout.
 */
using System;
using System.IO.Ports;

namespace CyroRex.PosScale.Extensions
{
    internal static class SerialPortExtensions
    {
        public static void WriteByte(this SerialPort self, byte value)
        {
            WriteBytes(self, new byte[] { value });
        }

        public static void WriteBytes(this SerialPort self, byte[] data)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            self.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Reads only what is already buffered and does not wait, so the array is empty when
        /// BytesToRead is zero.
        /// </summary>
        public static byte[] ReadBytes(this SerialPort self)
        {
            int bytesToRead = self.BytesToRead;
            byte[] bytes = new byte[bytesToRead];
            self.Read(bytes, 0, bytesToRead);

            return bytes;
        }

        /// <summary>
        /// Swaps in the given timeout, restores the caller's timeout in finally even when
        /// SerialPort.ReadByte throws TimeoutException, and narrows the int result to a byte; a 500
        /// ms TimeSpan sets ReadTimeout to 500.
        /// </summary>
        public static byte ReadByte(this SerialPort self, TimeSpan timeout)
        {
            int readTimeout = self.ReadTimeout;
            self.ReadTimeout = unchecked((int)timeout.TotalMilliseconds);
            int received;
            try
            {
                received = self.ReadByte();
            }
            finally
            {
                self.ReadTimeout = readTimeout;
            }

            return unchecked((byte)received);
        }
    }
}
