using System.ComponentModel;

namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// The Description text is the two-character code that goes on the wire. The member order does
    /// not set it, so read codes through GetDescription, not through the numeric value. Each
    /// Description must stay unique.
    /// </summary>
    public enum Prtc02Subcommand
    {
        /// <summary>
        /// All totals
        /// </summary>
        [Description("AT")]
        AllTotals,

        /// <summary>
        /// All subtotals
        /// </summary>
        [Description("AS")]
        AllSubtotals,

        /// <summary>
        /// Line check
        /// </summary>
        [Description("AL")]
        AllLinesCheck,

        /// <summary>
        /// Payment request
        /// </summary>
        [Description("CP")]
        CardPayment,

        /// <summary>
        /// Cancellation request
        /// </summary>
        [Description("CC")]
        CardCancellation,

        /// <summary>
        /// Refund request
        /// </summary>
        [Description("CR")]
        CardRefund,

        /// <summary>
        /// Totals request
        /// </summary>
        [Description("CT")]
        CardTotals,

        /// <summary>
        /// Subtotals request
        /// </summary>
        [Description("CS")]
        CardSubtotals,

        /// <summary>
        /// Line check request
        /// </summary>
        [Description("CL")]
        CardLineCheck,

        /// <summary>
        /// Award (accrue) points
        /// </summary>
        [Description("LA")]
        LoyaltyAccural,

        /// <summary>
        /// Redeem awarded points
        /// </summary>
        [Description("LR")]
        LoyaltyRedeem,

        /// <summary>
        /// Reversal of points awarding
        /// </summary>
        [Description("LC")]
        LoyaltyAccuralCancellation,

        /// <summary>
        /// Reversal of points redemption
        /// </summary>
        [Description("LB")]
        LoyaltyRedeemCancellation,

        /// <summary>
        /// Line check request
        /// </summary>
        [Description("LL")]
        LoyaltyLineCheck,

        /// <summary>
        /// Mobile phone credit top-up
        /// </summary>
        [Description("TC")]
        TopUpMobileCredit,

        /// <summary>
        /// Reversal of mobile phone credit top-up
        /// </summary>
        [Description("TR")]
        TopUpMobileCreditReversal,

        /// <summary>
        /// Read totals
        /// </summary>
        [Description("TT")]
        TopUpTotalsClosure,

        /// <summary>
        /// Read subtotals
        /// </summary>
        [Description("TS")]
        TopUpSubtotals,

        /// <summary>
        /// Line check request
        /// </summary>
        [Description("TL")]
        TopUpLineCheck,

        /// <summary>
        /// Payment request
        /// </summary>
        [Description("KP")]
        ChequePay,

        /// <summary>
        /// Payment cancellation request
        /// </summary>
        [Description("KR")]
        ChequePayReversal,

        /// <summary>
        /// Totals request
        /// </summary>
        [Description("KT")]
        KasaTotals,

        /// <summary>
        /// Line check request
        /// </summary>
        [Description("KL")]
        KasaLineCheck,

        /// <summary>
        /// Resend previous transaction result
        /// </summary>
        [Description("RR")]
        ResendResult,

        /// <summary>
        /// No sub-command
        /// </summary>
        [Description("00")]
        None,

        /// <summary>
        /// Supplementary services subtotals
        /// </summary>
        [Description("SS")]
        SupplementaryServicesSubtotals,

        /// <summary>
        /// Supplementary services totals
        /// </summary>
        [Description("ST")]
        SupplementaryServicesTotals,

        /// <summary>
        /// Supplementary services line check
        /// </summary>
        [Description("SL")]
        SupplementaryServicesLineCheck,

        /// <summary>
        /// Paysafecard purchase
        /// </summary>
        [Description("PP")]
        PaySafeCardPurchase,

        /// <summary>
        /// Paysafecard purchase reversal
        /// </summary>
        [Description("PR")]
        PaySafeCardReversal,

        /// <summary>
        /// Paysafecard cancellation
        /// </summary>
        [Description("PC")]
        PaySafeCardCancel
    }
}
