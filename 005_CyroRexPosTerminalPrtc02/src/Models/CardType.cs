namespace CyroRex.PosTerminal.Prtc02.Models
{
	/// <summary>
	/// card type and possible services
	/// </summary>
	public enum CardType
	{
		/// <summary>
		/// Pay - all services are allowed
		/// </summary>
		Pay = 'P',

		/// <summary>
		/// Meal only
		/// </summary>
		Meal = 'M',

		/// <summary>
		/// Loyalty only
		/// </summary>
		Loyalty = 'L'
	}
}
