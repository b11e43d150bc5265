/*
 * Item kinds numbered 10 to 16; FtItemExtensions maps each to a short text code.
 */
namespace CalveTec
{
    /// <summary>
    /// Typy položiek
    /// </summary>
    public enum FtItemType
    {
        Positive = 10,

        ReturnedContainer = 11,

        Returned = 12,

        Correction = 13,

        Discount = 14,

        Advance = 15,

        Voucher = 16
    }
}
