/*
 * Growable byte buffer that appends raw bytes, chars and strings, encoding strings with the
 * encoding given at construction. It exposes its contents as a read-only list or as copied arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroRex.BrariVo.Helpers
{
	internal sealed class ByteArray
		: IReadOnlyList<Byte>
	{
		private readonly Encoding encoding;
		private readonly List<Byte> data;

		public ByteArray(Encoding encoding)
		{
			this.encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
			this.data = new List<Byte>();
		}

		public Int32 Count => data.Count;

		public Byte this[Int32 index] => data[index];

		public void Add(Byte value)
		{
			data.Add(value);
		}

		public void AddRange(Byte[] value)
		{
			data.AddRange(value);
		}

		/// <summary>
		/// Casts the char straight to a byte, bypassing the encoding, so only its low 8 bits are
		/// kept; (Char)0x02 adds 0x02.
		/// </summary>
		public void Add(Char value)
		{
			data.Add((Byte)value);
		}

		public void Add(String value)
		{
			// An empty string is rejected with ArgumentNullException, the same as null.
			if (String.IsNullOrEmpty(value))
				throw new ArgumentNullException(nameof(value));

			Byte[] valueBytes = encoding.GetBytes(value);

			data.AddRange(valueBytes);
		}

		public Byte[] GetBytes()
			=> GetBytes(0, data.Count);

		/// <summary>
		/// Copies into a new array, so later Adds do not change a chunk that was already returned.
		/// </summary>
		public Byte[] GetBytes(Int32 index, Int32 count)
		{
			var chunk = new Byte[count];

			data.CopyTo(index, chunk, 0, count);

			return chunk;
		}

		public override String ToString()
			=> encoding.GetString(GetBytes());

		#region IReadOnlyList<Byte>

		public IEnumerator<Byte> GetEnumerator()
			=> data.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator()
			=> GetEnumerator();

		#endregion IReadOnlyList<Byte>
	}
}
