/*
 * Collects the command, an optional subcommand and data fields for one outgoing request. Build
 * then makes a header from these and the fixed identity values passed to the constructor, and
 * wraps the header, fields and encoding into a request packet. Setters return the builder so calls
 * can be chained in any order, but SetCommand must run before Build.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;
using System;
using System.Collections.Generic;
using System.Text;

namespace CyroRex.PosTerminal.Prtc02.Builders
{
	internal sealed class RequestPacketBuilder
	{
		/// <summary>
		/// Nullable so Build can tell that no command was set and refuse to build.
		/// </summary>
		private RequestCommandId? command;
		private Subcommand subcommand;
		private readonly Dictionary<PacketDataFieldIdentifier, string> data;
		private readonly ProtocolName protocolName;
		private readonly ProtocolVersion protocolVersion;
		private readonly DeviceId sourceId;
		private readonly DeviceId destinationId;
		private readonly SessionId sessionId;
		private readonly PacketId packetId;
		private readonly Encoding encoding;

		public RequestPacketBuilder(
			Encoding encoding,
			ProtocolName protocolName,
			ProtocolVersion protocolVersion,
			DeviceId sourceId,
			DeviceId destinationId,
			SessionId sessionId,
			PacketId packetId)
		{
			this.encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));

			this.data = new Dictionary<PacketDataFieldIdentifier, string>();
			this.protocolName = protocolName;
			this.protocolVersion = protocolVersion;
			this.sourceId = sourceId;
			this.destinationId = destinationId;
			this.sessionId = sessionId;
			this.packetId = packetId;

			// Subcommand stays None unless SetSubcommand is called.
			this.subcommand = Subcommand.None;
		}

		public RequestPacketBuilder SetCommand(RequestCommandId command)
		{
			this.command = command;

			return this;
		}

		public RequestPacketBuilder SetSubcommand(Subcommand subcommand)
		{
			this.subcommand = subcommand;

			return this;
		}

		public RequestPacketBuilder SetParameter(PacketDataFieldIdentifier id, string value)
		{
			// Uses indexer assignment, so setting the same field twice keeps only the last value.
			this.data[id] = value;

			return this;
		}

		public RequestPacketBuilder SetParameterIfNotNull(PacketDataFieldIdentifier id, string value)
		{
			// A null value is skipped and leaves any earlier value for that field in place.
			if (value != null)
			{
				this.data[id] = value;
			}

			return this;
		}

		public RequestPacket Build()
		{
			if (!this.command.HasValue)
			{
				throw new InvalidOperationException("Unable to build request packet. Command is not set.");
			}

			var header = new RequestPacketHeader(
				this.protocolName,
				this.protocolVersion,
				this.command.Value,
				this.subcommand,
				this.sourceId,
				this.destinationId,
				this.sessionId,
				this.packetId);

			var packetData = new RequestPacketData(this.data);

			return new RequestPacket(header, packetData, this.encoding);
		}
	}
}
