/*
 * Assembles one RequestPacket in steps. The constructor fixes the session and device ids. The
 * setters record the command byte, the transaction fields and the keyed parameters. Build writes
 * the fixed-length part last and returns the packet. Every setter returns the same builder, so
 * calls chain. The packet object is created once in the constructor, so Build hands back that same
 * instance each time it is called.
 */
using System;
using System.Globalization;

namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Builds one request packet: the command ID, the fixed-length part (transaction type, then
    /// transaction ID, each only when set) and the identifier-keyed parameters.
    /// </summary>
    internal sealed class RequestPacketBuilder
    {
        private readonly RequestPacket packet;
        /// <summary>
        /// Transaction type and id stay outside the packet until Build, so the order of the
        /// SetTransactionType and SetTransactionId calls cannot change the fixed-length text.
        /// </summary>
        private TransactionType transactionType;
        private TransactionId? transactionId;

        public RequestPacketBuilder(SessionId sessionId, DeviceId sourceDeviceId, DeviceId destinationDeviceId)
        {
            this.packet = new RequestPacket
            {
                SessionId = sessionId ?? throw new ArgumentNullException(nameof(sessionId)),
                SourceDeviceId = sourceDeviceId ?? throw new ArgumentNullException(nameof(sourceDeviceId)),
                DestinationDeviceId = destinationDeviceId ?? throw new ArgumentNullException(nameof(destinationDeviceId)),
            };
        }

        public RequestPacketBuilder SetCommandId(RequestCommandId commandId)
        {
            this.packet.CommandId = (byte)commandId;
            return this;
        }

        public RequestPacketBuilder SetTransactionType(TransactionType transactionType)
        {
            this.transactionType = transactionType ?? throw new ArgumentNullException(nameof(transactionType));
            return this;
        }

        public RequestPacketBuilder SetTransactionId(TransactionId transactionId)
        {
            this.transactionId = transactionId;
            return this;
        }

        public RequestPacketBuilder SetParameter<TEnum>(TEnum id, string value)
            where TEnum : Enum, IConvertible
        {
            // Convert.ToChar turns the enum member's value into its one-character key; for
            // example, ValueResponseCommandParameters.Values, defined as 'V', is stored under key
            // 'V'.
            this.packet.Data[Convert.ToChar(id)] = value ?? throw new ArgumentNullException(nameof(value));
            return this;
        }

        /// <summary>
        /// Invariant culture keeps the digits free of local formatting; for example, 1234 is always
        /// sent as "1234".
        /// </summary>
        public RequestPacketBuilder SetParameter<TEnum>(TEnum id, int value)
            where TEnum : Enum, IConvertible
            => this.SetParameter(id, value.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Only null is skipped and leaves the packet untouched; any other string is stored through
        /// SetParameter.
        /// </summary>
        public RequestPacketBuilder SetParameterIfNotNull<TEnum>(TEnum id, string value)
            where TEnum : Enum, IConvertible
            => value == null ? this : this.SetParameter(id, value);

        public RequestPacketBuilder SetParameterIfNotNull<TEnum>(TEnum id, int? value)
            where TEnum : Enum, IConvertible
            => value is int notNullValue ? this.SetParameter(id, notNullValue) : this;

        public RequestPacket Build()
        {
            // A missing transaction id adds nothing, because ?. yields null and string
            // concatenation treats null as empty. The type's text comes first, and the id follows
            // directly with no separator.
            this.packet.FixedLengthData = (string)this.transactionType + this.transactionId?.ToString();
            return this.packet;
        }
    }
}
