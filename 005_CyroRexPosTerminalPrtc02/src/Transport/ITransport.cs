using CyroRex.PosTerminal.Prtc02.Models.Packets;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal.Prtc02.Transport
{
	/// <summary>
	/// Represents an abstract prtc02 transport layer.
	/// </summary>
	/// <remarks>Currently the only supported transport layer implementation is SerialPort.</remarks>
	internal interface ITransport : IDisposable
	{
		/// <summary>
		/// Sends a request to the terminal.
		/// </summary>
		/// <param name="request">Request packet to send. Cannot be <c>null</c>.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		Task SendAsync(RequestPacket request, CancellationToken cancellationToken);

		/// <summary>
		/// Waits for a response from the terminal.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <returns>Response packet.</returns>
		Task<ResponsePacket> ReadAsync(CancellationToken cancellationToken);
	}
}
