/*
 * Asks for all subtotals by sending a service request with the AllSubtotals subcommand for the
 * given task, and reads the reply as a TotalsResult.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class SubtotalsCommand : ServiceRequestCommandBase<TotalsResult>
    {
        public SubtotalsCommand(TaskId taskId) : base(Subcommand.AllSubtotals, taskId)
        {
        }

        public override TotalsResult ProcessResponse(ResponsePacket response) => new TotalsResult(response);
    }
}
