/*
 * Asks for card subtotals by sending a service request with the CardSubtotals subcommand for the
 * given task, and reads the reply as a TotalsResult.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class CardSubtotalsCommand : ServiceRequestCommandBase<TotalsResult>
    {
        public CardSubtotalsCommand(TaskId taskId) : base(Subcommand.CardSubtotals, taskId)
        {
        }

        public override TotalsResult ProcessResponse(ResponsePacket response) => new TotalsResult(response);
    }
}
