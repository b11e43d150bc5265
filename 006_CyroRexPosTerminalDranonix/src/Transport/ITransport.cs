using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal.Dranonix.Transport
{
    /// <summary>
    /// Represents a transport that sends one request packet to the terminal and returns its response packet.
    /// </summary>
    internal interface ITransport : IDisposable
    {
        Task<ResponsePacket> ExecuteAsync(RequestPacket packet, CancellationToken cancellationToken);
    }
}
