namespace CyroRex.PosTerminal.Prtc02.Models {
	/// <summary>
	/// Sistemski prozor "Informacije"
	/// </summary>
	/// <seealso cref="CyroRex.PosTerminal.Prtc02.Models.ProgressMessage" />
	public sealed class InfoProgressMessage : ProgressMessage {
		/// <summary>
		/// Holds the same packet as the base class so the print-related fields can be read from it;
		/// every property re-reads the packet on each access.
		/// </summary>
		private readonly Packets.ResponsePacket response;
		internal InfoProgressMessage(Packets.ResponsePacket response) : base(response) {
			// A null packet is rejected here too, though the base constructor has already thrown
			// for it.
			this.response = response ?? throw new System.ArgumentNullException(nameof(response));
		}

		/// <summary>
		/// Gets the text to print.
		/// </summary>
		/// <value>
		/// The text to print.
		/// </value>
		public FormattedText TextToPrint => FormattedText.FromMultilineStringOrNull(response.Data.GetStringOrNull(PacketDataFieldIdentifier.Print));

		/// <summary>
		/// Gets the type of the print.
		/// </summary>
		/// <value>
		/// The type of the print.
		/// </value>
		public PrintType? PrintType => response.Data.GetCharEnumOrNull<PrintType>(PacketDataFieldIdentifier.PrintType);

		/// <summary>
		/// Gets the print immediately.
		/// </summary>
		/// <value>
		/// The print immediately.
		/// </value>
		public bool? PrintImmediately => response.Data.GetBooleanOrNull(PacketDataFieldIdentifier.ForcePrint, "Y");
	}
}
