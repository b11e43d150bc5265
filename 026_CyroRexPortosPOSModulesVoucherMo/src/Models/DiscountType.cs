/*
 * Tells how a voucher's Discount is read: as a percentage or as a currency amount.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.Models
{
    public enum DiscountType : int
    {
        Unknown = 0,
        Percentual = 1,
        Absolute = 2,
    }
}
