/*
 * Sends a message and asynchronously returns the protocol's TMessage response; the caller passes a
 * cancellation token.
 */
using CyroRex.PosTerminal.Models;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal
{
    public interface ITransport<TMessage> where TMessage : Message
    {
        Task<TMessage> ExecuteAsync(Message message, CancellationToken cancellationToken);
    }
}
