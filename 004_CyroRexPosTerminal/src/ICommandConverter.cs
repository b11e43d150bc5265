/*
 * Protocol codec that turns a request into bytes, decides whether received bytes form a complete
 * response, and parses that response into TMessage.
 */
using CyroRex.PosTerminal.Models;
using System.Collections.Generic;

namespace CyroRex.PosTerminal
{
    public interface ICommandConverter<TMessage> where TMessage : Message
    {
        byte[] GetCommand(Message request);

        bool IsResponseComplete(IEnumerable<byte> data);

        TMessage ParseResponse(byte[] data);
    }
}
