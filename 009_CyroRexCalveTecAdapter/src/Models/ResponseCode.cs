namespace CyroRex.CalveTecAdapter.Models
{
	/// <summary>
	/// Defines codes of invalid responses from backend.
	/// </summary>
	public enum ResponseCode
	{
		/// <summary>
		/// Invalid response code: Receipt Paper out
		/// </summary>
		PaperOut = 1,

		/// <summary>
		/// Invalid response code: Error in receipt paper
		/// </summary>
		PaperError = 2,

		/// <summary>
		/// Invalid response code: Fiscal memory error or operation not supported
		/// </summary>
		FiscalMemoryErrorOrNotSupportedOperation = 3,

		/// <summary>
		/// Invalid response code: Communication error
		/// </summary>
		CommunicationError = 4,

		/// <summary>
		/// Invalid response code: Your last receipt is canceled
		/// </summary>
		LastReceiptCancelled = 5,

		/// <summary>
		/// Response code OK
		/// </summary>
		OK = 6,

		/// <summary>
		/// Invalid response code: Daily document must be registered
		/// </summary>
		DailySalesReportRequired = 7,

		/// <summary>
		/// Invalid response code: Day is not opened
		/// </summary>
		DayOpenRequired = 8,

		/// <summary>
		/// Invalid response code: Error when clock setup
		/// </summary>
		TimeSetupError = 10,

		/// <summary>
		/// Invalid response code: Clock setup already enabled
		/// </summary>
		TimeAlreadySet = 11,

		/// <summary>
		/// Invalid response code: This command is not available yet
		/// </summary>
		CommandNotAllowed = 12,

		/// <summary>
		/// Invalid response code: Error when master reset
		/// </summary>
		MasterResetError = 13,

		/// <summary>
		/// Invalid response code: Daily sales document is already made (used for when two consequent daily sales reports are issued or if
		/// number of X reports is too high)
		/// </summary>
		DailySalesReportAlreadyPerformed = 14,

		/// <summary>
		/// Invalid response code: Incorrect receipt payments amount
		/// </summary>
		IncorrectReceiptPaymentsAmount = 15,

		/// <summary>
		/// Invalid response code: Card transaction in progress
		/// </summary>
		CardPaymentInProgress = 16,

		/// <summary>
		/// Invalid response code: Card transaction accepted. Continue?
		/// </summary>
		CardPaymentAccepted = 17,

		/// <summary>
		/// Invalid response code: Card transaction refused
		/// </summary>
		CardPaymentRefused = 18,

		/// <summary>
		/// Invalid response code: Fiscalization error
		/// </summary>
		FiscalizationError = 20,

		/// <summary>
		/// Invalid reponse code: Invalid status. Error – try later or contact service.
		/// </summary>
		InvalidVatIndex = 27,

		/// <summary>
		/// Invalid reponse code: Interval is empty or contains VAT rate changes
		/// </summary>
		IntervalIsEmptyOrContainsVatRateChange = 28,

		/// <summary>
		/// Invalid reponse code: Daily sales report not allowed in training mode
		/// </summary>
		DailySalesReportNotAllowedInTrainingMode = 29,

		/// <summary>
		/// Invalid reponse code: No A amount
		/// </summary>
		InvalidOrNotProvidedReceiptAmount = 36,

		/// <summary>
		/// Invalid reponse code: EKasa client can not close invalid document
		/// </summary>
		EKasaClientCannotCloseInvalidReceipt = 37,

		/// <summary>
		/// Invalid reponse code: EKasa client is locked due to invalid document registration
		/// </summary>
		EKasaClientLockedByInvalidReceipt = 42,

		/// <summary>
		/// Invalid response code: No Customer ID
		/// </summary>
		InvalidCustomerId = 43,

		/// <summary>
		/// Invalid response code: No A reference ID for a return document
		/// </summary>
		InvalidReferenceIdForReturn = 44,

		/// <summary>
		/// Invalid response code: Name of the item over 32 characters
		/// </summary>
		InvalidReceiptItemName = 45,

		/// <summary>
		/// Invalid response code: Reference ID length
		/// </summary>
		InvalidReferenceId = 46,

		/// <summary>
		/// Invalid response code: Invalid information about related document
		/// </summary>
		InvalidParagonParameter = 47,

		/// <summary>
		/// Invalid status code: EKasa client is busy
		/// </summary>
		EKasaClientBusy = 176,

		/// <summary>
		/// Invalid reponse code: EKasa unexpected error
		/// </summary>
		EKasaUnexpectedError = 177,

		/// <summary>
		/// Invalid reponse code: EKasa offline queue is terminating
		/// </summary>
		EKasaOfflineQueueTerminating = 178,

		/// <summary>
		/// Invalid response code: Reached maximum number of document items
		/// </summary>
		EKasaReceiptItemsCountExceeded = 179,

		/// <summary>
		/// Invalid response code: Voucher not applicable for the line
		/// </summary>
		EKasaVoucherNotApplicable = 180,

		/// <summary>
		/// Invalid response code: Reading of receipt failed
		/// </summary>
		ReadingReceiptFailed = 181,

		/// <summary>
		/// Invalid response code: EKasa Location registration required
		/// </summary>
		EKasaLocationRegistrationRequired = 182
	}
}
