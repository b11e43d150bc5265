/*
 * Byte-array helpers for a SerialPort, plus a single-byte read that uses a temporary timeout.
 */
using System.IO.Ports;

namespace CyroRex.PosTerminal.Extensions
{
    internal static class SerialPortExtensions
    {
        public static void WriteByte(this SerialPort self, byte value)
        {
            self.WriteBytes(new[] { value });
        }

        public static void WriteBytes(this SerialPort self, byte[] data)
        {
            self.Write(data, 0, data.Length);
        }

        public static byte[] ReadBytes(this SerialPort self)
        {
            // Only bytes already buffered are read, so the result can be empty and the call does
            // not wait for more data.
            var dataLength = self.BytesToRead;
            byte[] data = new byte[dataLength];
            self.Read(data, 0, dataLength);

            return data;
        }

        /// <summary>
        /// Sets the given timeout for one read and restores the previous value in finally, even
        /// when ReadByte throws a TimeoutException.
        /// </summary>
        public static int ReadByte(this SerialPort self, int timeout)
        {
            var originalTimeout = self.ReadTimeout;
            self.ReadTimeout = timeout;

            try
            {
                return self.ReadByte();
            }
            finally
            {
                self.ReadTimeout = originalTimeout;
            }
        }
    }
}
