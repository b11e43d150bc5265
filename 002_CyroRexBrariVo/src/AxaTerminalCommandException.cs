using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo
{
	/// <summary>
	/// The terminal answered a command with a response code other than success; the answer itself
	/// is kept, so callers can show the terminal's own text.
	/// </summary>
	public class AxaTerminalCommandException : AxaTerminalException
	{
		public AxaTerminalCommandException(string message, ResponseCode responseCode, FunctionCommandResult response)
			: base(message)
		{
			ResponseCode = responseCode;
			Response = response;
		}

		public ResponseCode ResponseCode { get; }

		public FunctionCommandResult Response { get; }
	}
}
