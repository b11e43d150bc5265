/*
 * Writes only the SessionEnd command into the request builder, with no subcommand, task ID or data
 * fields.
 */
using CyroRex.PosTerminal.Prtc02.Builders;
using CyroRex.PosTerminal.Prtc02.Models;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class SessionEndCommand : ICommand
    {
        public void BindTo(RequestPacketBuilder builder)
        {
            builder.SetCommand(RequestCommandId.SessionEnd);
        }
    }
}
