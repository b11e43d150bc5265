using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	/// <summary>
	/// Opens a session; the request carries no data.
	/// </summary>
	internal sealed class SessionStartCommand
		: CommandBase
	{
		public override RequestPacket GetRequestPacket(RequestPacketBuilder builder)
		{
			return builder
				.SetCommandId(RequestCommandId.SessionStart)
				.Build();
		}
	}
}
