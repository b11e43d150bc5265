/*
 * Asks the terminal for card totals by sending a service request with the CardTotals subcommand
 * for the given task, and reads the reply as a TotalsResult.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class CardClosureCommand : ServiceRequestCommandBase<TotalsResult>
    {
        public CardClosureCommand(TaskId taskId) : base(Subcommand.CardTotals, taskId)
        {
        }

        public override TotalsResult ProcessResponse(ResponsePacket response) => new TotalsResult(response);
    }
}
