/*
 * Converts three enums into the short text codes used for outgoing fields: special VAT regulation,
 * item type and customer ID type. Each method is a switch from enum member to a fixed code, with
 * an empty string as the fallback.
 */
namespace CalveTec
{
    public static class FtItemExtensions
    {
        /// <summary>
        /// Strana 40
        /// </summary>
        public static string ToCustomString(this FtItemSpecialRegulation value)
        {
            // None and any value outside the listed members, such as (FtItemSpecialRegulation)99,
            // both give an empty string, so the output cannot tell them apart.
            switch (value)
            {
                case FtItemSpecialRegulation.None:
                    return string.Empty;
                case FtItemSpecialRegulation.VATReverseCharge:
                    return "PDP";
                case FtItemSpecialRegulation.VATExemptionGood:
                    return "OOD";
                case FtItemSpecialRegulation.TravelAgency:
                    return "CK";
                case FtItemSpecialRegulation.UsedGood:
                    return "PT";
                case FtItemSpecialRegulation.Artwork:
                    return "UD";
                case FtItemSpecialRegulation.CollectiblesAndAntiques:
                    return "ZPS";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Every named item type has a non-empty code; only an undefined cast such as (FtItemType)9
        /// falls to the empty default.
        /// </summary>
        public static string ToCustomString(this FtItemType value)
        {
            switch (value)
            {
                case FtItemType.Positive:
                    return "K";
                case FtItemType.ReturnedContainer:
                    return "VO";
                case FtItemType.Returned:
                    return "V";
                case FtItemType.Correction:
                    return "O";
                case FtItemType.Discount:
                    return "Z";
                case FtItemType.Advance:
                    return "OZ";
                case FtItemType.Voucher:
                    return "VP";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Other maps to "INE" and ICDPH gains an underscore as "IC_DPH"; the other two codes equal
        /// the member names.
        /// </summary>
        public static string ToCustomString(this FtCustomerIdType value)
        {
            switch (value)
            {
                case FtCustomerIdType.ICO:
                    return "ICO";
                case FtCustomerIdType.DIC:
                    return "DIC";
                case FtCustomerIdType.ICDPH:
                    return "IC_DPH";
                case FtCustomerIdType.Other:
                    return "INE";
                default:
                    return string.Empty;
            }
        }
    }
}
