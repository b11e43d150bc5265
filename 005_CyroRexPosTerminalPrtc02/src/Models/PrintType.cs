namespace CyroRex.PosTerminal.Prtc02.Models
{
	/// <summary>
	/// Values are the character codes used for the PrintType field.
	/// </summary>
	public enum PrintType
	{
		/// <summary>
		/// Customer.
		/// </summary>
		Customer = 'C',

		/// <summary>
		/// Merchant.
		/// </summary>
		Merchant = 'M'
	}
}
