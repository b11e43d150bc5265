/*
 * Shared base of commands; subclasses complete the prepared builder into packets.
 */
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	internal abstract class CommandBase
		: ICommand
	{
		public abstract RequestPacket GetRequestPacket(RequestPacketBuilder builder);
	}
}
