/*
 * Wraps a failed terminal operation in an exception that keeps its ResultBase for callers to
 * inspect. The internal Create factory rejects a null result or one whose Result code is zero. It
 * then builds the message from the result's Message, falling back to a fixed text that includes
 * the code, and appends Details in parentheses when present.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using System;

namespace CyroRex.PosTerminal.Prtc02
{
	public sealed class CommandFailedException : Exception
	{
		public CommandFailedException(string message, ResultBase result) : base(message)
		{
			Result = result;
		}

		public CommandFailedException(string message, Exception innerException, ResultBase result) : base(message, innerException)
		{
			Result = result;
		}

		public ResultBase Result { get; }

		internal static CommandFailedException Create(ResultBase result)
		{
			if (result == null)
			{
				throw new ArgumentNullException(nameof(result));
			}
			if (result.Result == 0)
			{
				throw new ArgumentException($"Result with negative operation result expected.", nameof(result));
			}

			var message = result.Message;
			if (string.IsNullOrEmpty(message))
			{
				message = $"Neznáma chyba pri vykonávaní operácie na platobnom termináli ({result.Result})";
			}
			if (!string.IsNullOrEmpty(result.Details))
			{
				// For example, message "Declined" with details "51" becomes "Declined (51)".
				message += $" ({result.Details})";
			}
			return new CommandFailedException(message, result);
		}
	}
}
