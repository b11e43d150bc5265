/*
 * Only Approved counts as success; every other FirstData status gives false.
 */
namespace CyroRex.PosTerminal.Protocols.FirstData.Models
{
    public static class TransactionAuthorizationStatusExtensions
    {
        public static bool IsSuccess(this TransactionAuthorizationStatus self)
        {
            return self == TransactionAuthorizationStatus.Approved;
        }
    }
}
