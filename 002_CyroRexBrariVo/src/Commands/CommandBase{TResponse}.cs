/*
 * Lets a command turn its ResponsePacket into a typed TResponse result.
 */
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	internal abstract class CommandBase<TResponse>
		: CommandBase, ICommand<TResponse>
	{
		public abstract TResponse ProcessResponse(ResponsePacket response);
	}
}
