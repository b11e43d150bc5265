using CyroRex.PosTerminal.Prtc02.Models.Packets;
using System;
using System.Text;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Base class for all results.
    /// </summary>
    public abstract class ResultBase
    {
        /// <summary>
        /// Every result type reads its common fields from this packet, so the properties here are
        /// shared by all commands that parse a reply.
        /// </summary>
        private readonly ResponsePacket response;

        /// <summary>
        /// Initialized an instance of <see cref="ResultBase"/>.
        /// </summary>
        /// <param name="response">Response packet.</param>
        internal ResultBase(ResponsePacket response)
        {
            // Rejecting null here means every derived result can assume a packet exists.
            this.response = response ?? throw new ArgumentNullException(nameof(response));
        }

        /// <summary>
        /// Returns the unique ID of a task assigned for operation.
        /// </summary>
        public TaskId TaskId => (TaskId)this.response.Data.GetString(PacketDataFieldIdentifier.TaskId);

        /// <summary>
        /// Returns the result of a request processing.
        /// </summary>
        public OperationResult Result => this.response.Data.GetNumericEnum<OperationResult>(PacketDataFieldIdentifier.OverallResult);

        /// <summary>
        /// Returns the message on the result of a request or the reason for a failure.
        /// </summary>
        public string Message => this.response.Data.GetString(PacketDataFieldIdentifier.ResponseMessage);

        /// <summary>
        /// Returns detailed processing result. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public string Details => this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.Details);

        /// <summary>
        /// Returns pinpad or pp terminal message. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public string Display => this.response.Data.GetStringOrNull(PacketDataFieldIdentifier.Display);
    }
}
