namespace CyroRex.PosTerminal.Prtc02.Models
{
	/// <summary>
	/// Represents an abstract request command id.
	/// </summary>
	public enum RequestCommandId
	{
		/// <summary>
		/// Values are the character codes used for the header command byte.
		/// </summary>
		SessionStartRequest = 'S',

		SessionFinish = 'F',

		SessionEnd = 'E',

		ServiceRequest = '0',

		InputRequestResponse = '4'
	}
}
