/*
 * Sorts library item types by sign: only Positive is positive, the five return, discount, advance
 * and correction types are negative, and every other type is neither.
 */
using CalveTec;

namespace CyroRex.CalveTecAdapter
{
    public static class FtItemTypeExtensions
    {
        public static bool IsPositiveItemType(this FtItemType self) => self == FtItemType.Positive;

        public static bool IsNegativeItemType(this FtItemType self) =>
            self == FtItemType.ReturnedContainer ||
            self == FtItemType.Returned ||
            self == FtItemType.Discount ||
            self == FtItemType.Advance ||
            self == FtItemType.Correction;
    }
}
