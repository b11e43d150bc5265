using System;

namespace CyroRex.PosTerminal.Prtc02.Models {
	/// <summary>
	/// Message related to a progress of a long running operation.
	/// </summary>
	public abstract class ProgressMessage {
		private readonly Packets.ResponsePacket response;
		internal ProgressMessage(Packets.ResponsePacket response) {
			// Every property reads this packet lazily, so it must never be null.
			this.response = response ?? throw new System.ArgumentNullException(nameof(response));
		}

		/// <summary>
		/// Tekst za ispis koji se može prikazati korisniku obavijesti
		/// </summary>
		public FormattedText TextToDisplay => FormattedText.FromMultilineString(response.Data.GetString(PacketDataFieldIdentifier.Display));

		/// <summary>
		/// Gets the timeout.
		/// </summary>
		public TimeSpan? Timeout {
			get {
				// The terminal sends the timeout as whole seconds; an absent field gives null
				// rather than zero.
				var seconds = response.Data.GetNumberOrNull(PacketDataFieldIdentifier.Timeout);
				// For example, a value of 45 becomes a TimeSpan of 45 seconds.
				return seconds.HasValue ? TimeSpan.FromSeconds(seconds.Value) : (TimeSpan?)null;
			}
		}

		/// <summary>
		/// Gets the task identifier.
		/// </summary>
		public TaskId TaskId => (TaskId)response.Data.GetString(PacketDataFieldIdentifier.TaskId);
	}
}
