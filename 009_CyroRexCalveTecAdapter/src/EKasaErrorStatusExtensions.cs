/*
 * Sorts eKasa error statuses into errors and warnings by listing them: seven statuses count as
 * errors, and two certificate or WORM-memory statuses count as warnings. For any other status,
 * both IsError and IsWarning return false.
 */
namespace CyroRex.CalveTecAdapter
{
    public static class EKasaErrorStatusExtensions
    {
        public static bool IsError(this Models.EKasaErrorStatus self) =>
            self == Models.EKasaErrorStatus.SubjectCertificateNotFound ||
            self == Models.EKasaErrorStatus.SubjectIdentityNotFound ||
            self == Models.EKasaErrorStatus.WormMemoryDisconnected ||
            self == Models.EKasaErrorStatus.SubjectCertificateNotValid ||
            self == Models.EKasaErrorStatus.ClientLockedDueToInvalidReceiptRegistration ||
            self == Models.EKasaErrorStatus.CertificateExpired ||
            self == Models.EKasaErrorStatus.WormMemoryFull;

        public static bool IsWarning(this Models.EKasaErrorStatus self) =>
            self == Models.EKasaErrorStatus.CertificateAboutToExpireWarning ||
            self == Models.EKasaErrorStatus.WormMemoryLowFreeCapacityWarning;
    }
}
