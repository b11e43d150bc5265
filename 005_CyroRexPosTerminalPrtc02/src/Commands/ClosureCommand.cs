/*
 * Asks for all totals by sending a service request with the AllTotals subcommand for the given
 * task, and reads the terminal's reply as a TotalsResult.
 */
using CyroRex.PosTerminal.Prtc02.Builders;
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class ClosureCommand : ServiceRequestCommandBase<TotalsResult>
    {
        public ClosureCommand(TaskId taskId) : base(Subcommand.AllTotals, taskId)
        {
        }

        public override TotalsResult ProcessResponse(ResponsePacket response) => new TotalsResult(response);
    }
}
