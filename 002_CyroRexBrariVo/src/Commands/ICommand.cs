using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	/// <summary>
	/// Represents a request the register sends to the terminal.
	/// </summary>
	internal interface ICommand
	{
		/// <summary>
		/// Completes the builder, which already carries the session and device ids, into the
		/// packet to send.
		/// </summary>
		RequestPacket GetRequestPacket(RequestPacketBuilder builder);
	}
}
