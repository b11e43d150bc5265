/*
 * Asks for a check of all lines by sending a service request with the AllLinesCheck subcommand,
 * and reads the reply as a LineCheckResult.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class LineCheckCommand : ServiceRequestCommandBase<LineCheckResult>
    {
        public LineCheckCommand(TaskId taskId) : base(Subcommand.AllLinesCheck, taskId)
        {
        }

        public override LineCheckResult ProcessResponse(ResponsePacket response) => new LineCheckResult(response);
    }
}
