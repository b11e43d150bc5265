/*
 * XORs the bytes from offset up to, but not including, length (or Count when length is null); the
 * bytes 0x02, 0x31, 0x03 give 0x30.
 */
using System;
using System.Collections.Generic;

namespace CyroRex.BrariVo.Helpers
{
	internal sealed class ChecksumHelper
	{
		public static Byte CalculateLRC(IReadOnlyList<Byte> bytes, Int32 offset = 0, Int32? length = null)
		{
			if (bytes == null)
				throw new ArgumentNullException(nameof(bytes));

			var lengthTerminal = length ?? bytes.Count;

			Byte lrc = 0x00;

			for (var i = offset; i < lengthTerminal; i++)
				lrc ^= bytes[i];

			return lrc;
		}
	}
}
