namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// Numbers are grouped by range: 1000s for packet header or data errors, 1100s for back-end
    /// communication, 1200s for tasks, 1400s for session setup, 1500s for the original transaction,
    /// and 2000s for state. SessionStartOk (1401) sits inside this enum even though it reports
    /// success, so a code here is not always a failure.
    /// </summary>
    public enum ResponseErrorCode
    {
        // Errors 1000-1999 – error in message packet header
        /// <summary> SourceID in header does not match expected source ID </summary>
        PacketSourceIdMismatch = 1001,

        /// <summary> DestinationID in header does not match own ID </summary>
        PackedDestinationIdMismatch = 1002,

        /// <summary> start char is missing or LRC is wrong </summary>
        PacketFormatError = 1003,

        /// <summary> SessionID in packet header does not match </summary>
        PacketSessionIdMismatch = 1004,

        /// <summary> mandatory data in packet data is missing </summary>
        PacketDataMissingMandatoryField = 1005,

        /// <summary> packet data syntax is not valid (length, missing group separator, no pair of field separator and identifier not followed by at least one parameter) </summary>
        PacketDataSyntaxError = 1006,

        /// <summary> command is not supported </summary>
        PacketDataUnspportedCommand = 1007,

        /// <summary> subcommand is not supported </summary>
        PacketDataUnsupportedSubCommand = 1008,

        /// <summary> some field in packet data contained wrong value </summary>
        PacketDataWrongFieldValue = 1009,

        // Errors 1100-1199 – communication error with back-end systems
        /// <summary> general communication error </summary>
        CommunicationError = 1100,

        /// <summary> communication with back-end bank system failed </summary>
        CommunicationErrorWithBankHost = 1101,

        /// <summary> communication with back-end top-up system failed </summary>
        CommunicationErrorWithTopUpHost = 1102,

        /// <summary> communication with back-end kasa system failed </summary>
        CommunicationErrorWithKasaHost = 1103,

        /// <summary> communication with back-end loyalty system failed </summary>
        CommunicationErrorWithLoyaltyHost = 1104,

        /// <summary> communication with back-end card host failed </summary>
        CommunicationErrorWithMealHost = 1105,

        /// <summary> communication with back-end supplementary services system failed </summary>
        CommunicationErrorWithSupplementaryServicesHost = 1106,

        // Errors 1200-1299 – tasks related information
        /// <summary> task ID is missing </summary>
        TaskIdMissing = 1201,

        /// <summary> some task failed during processing </summary>
        SomeTaskFailedToComplete = 1202,

        // Errors 1400-1499 – session setup related information
        /// <summary> session is already open </summary>
        SesssionAlreadyStarted = 1400,

        /// <summary> session open successfully </summary>
        SessionStartOk = 1401,

        /// <summary> session open failed </summary>
        SessionStartFailed = 1402,

        // Errors 1500-1599 – original transaction related information
        /// <summary> task ID does not exist </summary>
        TaskIdNotFound = 1500,

        /// <summary> original transaction not found </summary>
        TaskNotFound = 1501,

        /// <summary> original transaction performed with a different card type </summary>
        CardTypeNotAllowed = 1502,

        /// <summary> wrong input parameter value </summary>
        WrongInputParameterValue = 1503,

        // Errors 2000-2999 – errorsstate related information
        /// <summary> Busy </summary>
        Busy = 2000,

        /// <summary> session timed out </summary>
        Timeout = 2001,

        /// <summary> session cancelled by operator </summary>
        CancelledByUser = 2002,

        /// <summary> Unspecified general error </summary>
        Unspecified = 2999
    }
}
