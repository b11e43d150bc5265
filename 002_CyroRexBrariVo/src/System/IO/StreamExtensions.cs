/*
 * Adds cancellable helpers to Stream for writing a whole array and for writing or reading one
 * byte. The byte writer wraps the value in a one-element array and reuses the array writer, which
 * passes offset 0 and the array's full length.
 */
using System.Threading;
using System.Threading.Tasks;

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
	}
}
