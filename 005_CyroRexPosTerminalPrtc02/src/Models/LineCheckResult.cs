using CyroRex.PosTerminal.Prtc02.Models.Packets;
using System;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Represents a result of a line check operation.
    /// </summary>
    public sealed class LineCheckResult : ResultBase
    {
        /// <summary>
        /// Holds the packet whose data supplies the response code; the base class keeps its own
        /// reference for the common fields.
        /// </summary>
        private readonly ResponsePacket response;

        /// <summary>
        /// Initializes a new instance of the <see cref="LineCheckResult"/> class.
        /// </summary>
        /// <param name="response">Response packet.</param>
        internal LineCheckResult(ResponsePacket response) : base(response)
        {
            // The base constructor has already thrown on null before this line runs.
            this.response = response ?? throw new ArgumentNullException(nameof(response));
        }

        /// <summary>
        /// Returns the result of the communication between the terminal and the host.
        /// </summary>
        public ResponseErrorCode Code => this.response.Data.GetNumericEnum<ResponseErrorCode>(PacketDataFieldIdentifier.ResponseCode);
    }
}
