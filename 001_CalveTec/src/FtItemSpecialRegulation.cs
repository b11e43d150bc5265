/*
 * Special VAT regimes numbered 10 to 15, with None as 0; FtItemExtensions turns each into its text
 * code.
 */
namespace CalveTec
{
    /// <summary>
    /// Špeciálne podmienky zjednodušenia DPH
    /// </summary>
    public enum FtItemSpecialRegulation
    {
        None = 0,

        VATReverseCharge = 10,

        VATExemptionGood = 11,

        TravelAgency = 12,

        UsedGood = 13,

        Artwork = 14,

        CollectiblesAndAntiques = 15
    }
}
