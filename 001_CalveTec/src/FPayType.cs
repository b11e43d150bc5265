/*
 * Distinguishes a payment from a refund, stored as 0 and 1.
 */
namespace CalveTec
{
    public enum FPayType
    {
        Payment = 0,
        Refund = 1
    }
}
