using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Provides method for LRC (longitudinal redundancy check, checksum) calculation.
    /// </summary>
    internal static class ChecksumHelper
    {
        /// <summary>
        /// Calculates the LRC (longitudinal redundancy check, checksum) of the byte array.
        /// </summary>
        /// <param name="bytes">The input byte array.</param>
        /// <param name="skip">The count of first bytes in the byte array to skip.</param>
        /// <param name="take">The maximal count of bytes from the input byte array to include in calculation.</param>
        /// <returns>Returns the LRC byte.</returns>
        public static byte CalculateLRC(IReadOnlyList<byte> bytes, int skip = 0, int? take = null)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            // When take is given it is the end index rather than a count: skip 1 with take 5 XORs
            // indexes 1 through 4.
            var count = take ?? bytes.Count;
            byte lrc = 0;

            // With skip greater than or equal to count the loop does not run and the result is 0.
            for (int i = skip; i < count; i++)
            {
                // XOR of every byte in the range, so the result is order-independent and two equal
                // bytes cancel out.
                lrc ^= bytes[i];
            }

            return lrc;
        }
    }

    /// <summary>
    /// Provides methods for manipulation with byte array.
    /// </summary>
    internal sealed class ByteArrayBuilder : IReadOnlyList<byte>
    {
        private readonly Encoding encoding;
        private readonly List<byte> data;

        public ByteArrayBuilder(Encoding encoding)
        {
            this.encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
            this.data = new List<byte>();
        }

        public byte this[int index] => data[index];

        public int Count => data.Count;

        public IEnumerator<byte> GetEnumerator()
        {
            return data.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public ByteArrayBuilder Add(byte value)
        {
            this.data.Add(value);
            return this;
        }

        public ByteArrayBuilder Add(byte[] value)
        {
            this.data.AddRange(value);
            return this;
        }

        public ByteArrayBuilder Add(char value)
        {
            // A cast to byte keeps only the low 8 bits, so this overload only fits single-byte
            // control characters and separators.
            return this.Add((byte)value);
        }

        public ByteArrayBuilder Add(string value)
        {
            // A null string adds no bytes, so an optional field becomes empty between its
            // separators.
            if (value == null)
            {
                // do nothing
                return this;
            }

            var encodedValue = this.encoding.GetBytes(value);

            return this.Add(encodedValue);
        }

        public byte[] Build()
        {
            return data.ToArray();
        }

        public override string ToString()
        {
            return this.encoding.GetString(this.data.ToArray());
        }
    }
}
