using CyroRex.BrariVo.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.BrariVo.Transport
{
    /// <summary>
    /// Represents the link to the terminal: packets are sent and read once it is opened.
    /// </summary>
    internal interface ITransport : IDisposable
    {
        Task OpenAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Sends a request and waits for the terminal to acknowledge it.
        /// </summary>
        Task SendAsync(RequestPacket requestPacket, CancellationToken cancellationToken);

        /// <summary>
        /// Waits for the next packet from the terminal and acknowledges it.
        /// </summary>
        Task<ResponsePacket> ReadAsync(CancellationToken cancellationToken);

        void Close();
    }
}
