using System;

namespace CyroRex.BrariVo
{
	/// <summary>
	/// Derives from AxaTerminalException, so callers can catch transport failures alone or through
	/// the base type.
	/// </summary>
	public class AxaTerminalTransportException : AxaTerminalException
	{
		public AxaTerminalTransportException(string message)
			: base(message)
		{
		}

		public AxaTerminalTransportException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
