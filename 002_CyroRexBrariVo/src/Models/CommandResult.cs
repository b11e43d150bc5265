/*
 * Base for command results, holding the parsed response packet; a null packet is rejected at
 * construction.
 */
using System;

namespace CyroRex.BrariVo.Models
{
    public abstract class CommandResult
    {
        internal ResponsePacket Response { get; }

        internal CommandResult(ResponsePacket response)
        {
            this.Response = response ?? throw new ArgumentNullException(nameof(response));
        }
    }
}
