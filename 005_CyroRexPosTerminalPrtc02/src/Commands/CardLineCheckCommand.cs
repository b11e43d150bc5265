/*
 * Asks for a card line check by sending a service request with the CardLineCheck subcommand for
 * the given task, and reads the reply as a LineCheckResult.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class CardLineCheckCommand : ServiceRequestCommandBase<LineCheckResult>
    {
        public CardLineCheckCommand(TaskId taskId) : base(Subcommand.CardLineCheck, taskId)
        {
        }

        public override LineCheckResult ProcessResponse(ResponsePacket response) => new LineCheckResult(response);
    }
}
