/*
 * Shared base for commands sent as a service request. It holds the subcommand and the task ID,
 * writes both along with the ServiceRequest command in BindTo, and leaves each subclass to turn
 * the reply packet into its own result type.
 */
using CyroRex.PosTerminal.Prtc02.Builders;
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
    internal abstract class ServiceRequestCommandBase<T> : ICommand, IServiceRequestCommand<T>, ICommand<T>
    {
        private readonly Subcommand subcommand;

        public ServiceRequestCommandBase(Subcommand subcommand, TaskId taskId)
        {
            this.subcommand = subcommand;
            TaskId = taskId;
        }

        public TaskId TaskId { get; }

        public abstract T ProcessResponse(ResponsePacket response);

        /// <summary>
        /// Overrides call this first and then append their own fields. The task ID is written
        /// through its explicit string conversion.
        /// </summary>
        public virtual void BindTo(RequestPacketBuilder builder)
        {
            builder.SetCommand(RequestCommandId.ServiceRequest)
                   .SetSubcommand(subcommand)
                   .SetParameter(PacketDataFieldIdentifier.TaskId, (string)TaskId);
        }
    }
}
