using CyroRex.PosTerminal.Prtc02.Builders;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
	/// <summary>
	/// Represents an abstract prtc02 command.
	/// </summary>
	internal interface ICommand
	{
		/// <summary>
		/// Injects parameter to the provided builder.
		/// </summary>
		/// <param name="builder">Packet builder instance.</param>
		void BindTo(RequestPacketBuilder builder);
	}
}
