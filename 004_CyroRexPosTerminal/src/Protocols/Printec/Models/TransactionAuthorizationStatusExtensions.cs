/*
 * Only Approved counts as success; every other Printec status gives false.
 */
namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    public static class TransactionAuthorizationStatusExtensions
    {
        public static bool IsSuccess(this TransactionAuthorizationStatus self)
        {
            return self == TransactionAuthorizationStatus.Approved;
        }
    }
}
