using CyroRex.PosTerminal.Prtc02.Models.Packets;
using System;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Represents a total/subtotals/line check result of the POS terminal software.
    /// </summary>
    public sealed class TotalsResult : ResultBase
    {
        /// <summary>
        /// Holds the packet whose data fields supply the timestamp, counters and response code.
        /// </summary>
        private readonly ResponsePacket response;

        /// <summary>
        /// Initializes an instance of <see cref="TotalsResult"/>.
        /// </summary>
        /// <param name="response">Response packet.</param>
        internal TotalsResult(ResponsePacket response) : base(response)
        {
            // The base constructor has already thrown on null before this line runs.
            this.response = response ?? throw new ArgumentNullException(nameof(response));
        }

        /// <summary>
        /// Returns a date and time of the approval by the host. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public DateTime? ApprovedAt => this.response.Data.GetDateTimeOptionalParameter(PacketDataFieldIdentifier.TimeStamp, "yyyyMMddHHmmss");

        /// <summary>
        /// Returns total (in local terminal memory) payment counters. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public Totals Counters => GetTotalsOrNull(PacketDataFieldIdentifier.TerminalTotals);

        /// <summary>
        /// Returns totals saved on host side. <br/>
        /// Returns <c>null</c> if was not returned from the terminal.
        /// </summary>
        public Totals HostCounters => GetTotalsOrNull(PacketDataFieldIdentifier.HostTotals);

        /// <summary>
        /// Returns the result of the communication between the terminal and the host.
        /// </summary>
        public ResponseErrorCode Code => this.response.Data.GetNumericEnum<ResponseErrorCode>(PacketDataFieldIdentifier.ResponseCode);

        /// <summary>
        /// Totals.Create throws on empty input, so an absent or empty field is mapped to null here
        /// instead of reaching it.
        /// </summary>
        private Totals GetTotalsOrNull(PacketDataFieldIdentifier id)
        {
            // Reads the raw totals text, which is a list of items separated by semicolons.
            var data = this.response.Data.GetStringOrNull(id);

            if(!string.IsNullOrEmpty(data))
            {
                return Totals.Create(data);
            }

            return null;
        }
    }
}
