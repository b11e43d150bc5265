/*
 * Base exception for terminal errors, with an optional inner exception as cause.
 */
using System;

namespace CyroRex.BrariVo
{
	public class AxaTerminalException : Exception
	{
		public AxaTerminalException(string message)
			: base(message)
		{
		}

		public AxaTerminalException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
