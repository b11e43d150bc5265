using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	/// <summary>
	/// Represents a request whose final answer is turned into a typed response.
	/// </summary>
	internal interface ICommand<TResponse> : ICommand
	{
		TResponse ProcessResponse(ResponsePacket response);
	}
}
