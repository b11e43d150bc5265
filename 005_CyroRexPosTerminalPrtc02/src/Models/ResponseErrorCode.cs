/*
 * Numeric codes a response can carry, grouped by range: 0 success, 1001–1009 packet and field
 * problems, 1100–1106 communication failures, 1201–1202 task problems, 1400–1503 session, task
 * lookup and input states, 2000–2999 busy, timeout, cancellation and unspecified. SessionStartOk
 * is 1401, not zero, so checking for zero alone misses it.
 */
namespace CyroRex.PosTerminal.Prtc02.Models
{
	/// <summary>
	/// Response error code.
	/// </summary>
	/// <remarks>
	/// Should be converted to exception in source code.
	/// </remarks>
	public enum ResponseErrorCode
	{
		Success = 0,
		PacketSourceIdMismatch = 1001,
		PackedDestinationIdMismatch = 1002,
		PacketFormatError = 1003,
		PacketSessionIdMismatch = 1004,
		PacketDataMissingMandatoryField = 1005,
		PacketDataSyntaxError = 1006,
		PacketDataUnspportedCommand = 1007,
		PacketDataUnsupportedSubCommand = 1008,
		PacketDataWrongFieldValue = 1009,

		CommunicationError = 1100,
		CommunicationErrorWithBankHost = 1101,
		CommunicationErrorWithTopUpHost = 1102,
		CommunicationErrorWithKasaHost = 1103,
		CommunicationErrorWithLoyaltyHost = 1104,
		CommunicationErrorWithMealHost = 1105,
		CommunicationErrorWithSupplementaryServicesHost = 1106,

		TaskIdMissing = 1201,
		SomeTaskFailedToComplete = 1202,

		SesssionAlreadyStarted = 1400,
		SessionStartOk = 1401,
		SessionStartFailed = 1402,
		TaskIdNotFound = 1500,
		TaskNotFound = 1501,
		CardTypeNotAllowed = 1502,
		WrongInputParameterValue = 1503,

		Busy = 2000,
		Timeout = 2001,
		CancelledByUser = 2002,
		Unspecified = 2999
	}
}
