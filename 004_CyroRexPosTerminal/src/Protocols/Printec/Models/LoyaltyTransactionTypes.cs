/*
 * Loyalty transaction kinds, stored as the letters 'A' for accrual and 'R' for redemption.
 */
namespace CyroRex.PosTerminal.Protocols.Printec.Models
{
    public enum LoyaltyTransactionTypes
    {
        /// <summary>New points</summary>
        PointAccural = 'A',

        /// <summary>Redeem points</summary>
        PointRedemption = 'R'
    }
}
