/*
 * Answers an input request from the terminal. It writes the InputRequestResponse command with the
 * chosen value, the task ID and a fixed response code, and it sets no subcommand.
 */
using CyroRex.PosTerminal.Prtc02.Builders;
using CyroRex.PosTerminal.Prtc02.Models;
using System;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class InputResponseCommand : ICommand
    {
        private readonly TaskId taskId;
        private readonly int? selectedValue;

        public InputResponseCommand(TaskId taskId, int? selectedValue)
        {
            this.taskId = taskId ?? throw new ArgumentNullException(nameof(taskId));
            this.selectedValue = selectedValue;             
        }

        public void BindTo(RequestPacketBuilder builder)
        {
            // A null selection becomes an empty string under field 'V', and
            // RequestPacket.GetCommandBytes skips empty values when it serializes; a selection of
            // 3 is sent as "3". The response code is always the literal 0000.
            builder.SetCommand(RequestCommandId.InputRequestResponse)
                   .SetParameter((PacketDataFieldIdentifier)'V', selectedValue?.ToString() ?? "")
                   .SetParameter(PacketDataFieldIdentifier.TaskId, taskId.ToString())
                   .SetParameter(PacketDataFieldIdentifier.ResponseCode, "0000");
        }
    }
}
