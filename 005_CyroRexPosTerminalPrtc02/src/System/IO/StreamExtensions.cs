/*
 * Adds cancellable async helpers on Stream: writing a whole array or a single byte, and reading a
 * single byte or an exact number of bytes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

namespace System.IO
{
	internal static class StreamExtensions
    {
		public static Task WriteAsync(this Stream self, byte[] array, CancellationToken cancellationToken)
		{
			return self.WriteAsync(array, 0, array.Length, cancellationToken);
		}

		public static Task WriteByteAsync(this Stream self, byte value, CancellationToken cancellationToken)
        {
            return self.WriteAsync(new[] { value }, cancellationToken);
        }
        
        public static async Task<byte> ReadByteAsync(this Stream self, CancellationToken cancellationToken)
        {
            var buffer = new byte[1];
            await self.ReadAsync(buffer, 0, 1, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            return buffer[0];
        }

        public static async Task<byte[]> ReadAsync(this Stream self, int count, CancellationToken cancellationToken)
        {
            var buffer = new byte[count];
            var read = 0;
            // Stream.ReadAsync may return fewer bytes than asked, so the loop keeps filling the
            // rest of the buffer until count bytes have arrived. For count 10 with reads of 4 and
            // 6, read goes 0, 4, 10.
            while (read < count)
            {
                var n = await self.ReadAsync(buffer, read, count - read, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // A zero-byte read means the stream has ended, so a short message throws
                // EndOfStreamException instead of looping forever.
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }
    }
}
