namespace CyroRex.PosTerminal.Prtc02.Models
{
	/// <summary>
	/// Response command Id.
	/// </summary>
	public enum ResponseCommandId
	{
		/// <summary>
		/// Values are the character codes of the command byte in terminal responses.
		/// </summary>
		SessionStartConfirmed = 'R',

		SessionCompleteConfirmed = 'C',

		ServiceResponse = '1',

		Info = '2',

		InputRequest = '3',
	}
}
