using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
	/// <summary>
	/// Represents and abstract prtc02 command.
	/// </summary>
	/// <typeparam name="TResponse">Type of the response the command can return.</typeparam>
	internal interface ICommand<TResponse> : ICommand
	{
		/// <summary>
		/// Converts raw response packet to typed response.
		/// </summary>
		/// <param name="response">Instance of packet.</param>
		/// <returns>
		/// Instance of <typeparamref name="TResponse"/> representation converted from
		/// <paramref name="response"/>
		/// </returns>
		TResponse ProcessResponse(ResponsePacket response);
	}
}
