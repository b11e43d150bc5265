/*
 * Builds a message as a growing list of bytes from raw bytes, single chars and strings. Strings
 * are encoded with the encoding fixed at construction. GetBytes returns a copy of the contents,
 * and ToString decodes it with the same encoding.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CyroRex.PosTerminal.Helpers
{
    public class ByteArray
    {
        private readonly Encoding encoding;
        private readonly List<byte> data;

        public ByteArray(Encoding encoding)
        {
            this.encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
            data = new List<byte>();
        }

        public void Add(byte value)
        {
            data.Add(value);
        }

        public void AddRange(byte[] value)
        {
            data.AddRange(value);
        }

        public void Add(char value)
        {
            // The char is cast directly to a byte without the encoding, so a char above 255 keeps
            // only its low 8 bits.
            data.Add((byte)value);
        }

        public void Add(string value)
        {
            // Empty strings are rejected with ArgumentNullException, just like null.
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(nameof(value));
            }

            byte[] valueBytes = encoding.GetBytes(value);
            data.AddRange(valueBytes);
        }

        public byte[] GetBytes()
        {
            // ToArray makes a new array on each call, so later Adds do not change an earlier
            // result.
            return data.ToArray();
        }

        public override string ToString()
        {
            return encoding.GetString(GetBytes());
        }
    }
}
