/*
 * Finishes a session by sending the SessionFinish command, with all given task IDs packed into one
 * composed field.
 */
using CyroRex.PosTerminal.Prtc02.Builders;
using CyroRex.PosTerminal.Prtc02.Models;
using System;
using System.Collections.Generic;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal sealed class SessionFinishCommand : ICommand
    {
        private readonly IEnumerable<TaskId> taskIds;

        public SessionFinishCommand(IEnumerable<TaskId> taskIds)
        {
            this.taskIds = taskIds ?? throw new ArgumentNullException(nameof(taskIds));
        }

        public void BindTo(RequestPacketBuilder builder)
        {
            // The sequence is enumerated here, not in the constructor. The IDs are joined with
            // semicolons through ToString, so IDs A and B give "A;B". An empty sequence gives an
            // empty value, which GetCommandBytes omits.
            var taskIdValue = string.Join(";", taskIds);

            builder.SetCommand(RequestCommandId.SessionFinish)
                   .SetParameter(PacketDataFieldIdentifier.ComposedField, taskIdValue);
        }
    }
}
