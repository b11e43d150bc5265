/*
 * Accumulates bytes in a growable list through chained calls and copies them into a new array on
 * Build. Strings go through the encoding given to the constructor, while raw bytes and chars
 * bypass it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CyroRex.PosTerminal.Prtc02.Builders
{
	internal sealed class ByteArrayBuilder
	{
		private readonly Encoding encoding;
		private readonly List<byte> data;

		public ByteArrayBuilder(Encoding encoding)
		{
			this.encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));

			this.data = new List<byte>();
		}

		public ByteArrayBuilder Add(byte value)
		{
			this.data.Add(value);

			return this;
		}

		public ByteArrayBuilder AddRange(IEnumerable<byte> value)
		{
			this.data.AddRange(value);

			return this;
		}

		public ByteArrayBuilder AddRange(ByteArrayBuilder other)
		{
			return AddRange(other.data);
		}

		/// <summary>
		/// Casts straight to byte, so the encoding is ignored and only the low 8 bits survive; 'A'
		/// (65) stays 65.
		/// </summary>
		public ByteArrayBuilder Add(char value)
		{
			return Add((byte)value);
		}

		public ByteArrayBuilder Add(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}

			// An empty string adds nothing and skips encoding; null throws instead.
			if (value.Length == 0)
			{
				return this;
			}

			var data = this.encoding.GetBytes(value);

			return AddRange(data);
		}

		public byte[] Build()
		{
			return this.data.ToArray();
		}

		public int Length => this.data.Count;

		public override string ToString() => this.encoding.GetString(Build());
	}
}
