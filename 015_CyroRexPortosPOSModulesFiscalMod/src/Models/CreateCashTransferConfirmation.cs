/*
 * Carries data for a cash transfer confirmation dialog. The transfer type is fixed when it is
 * constructed, and the domestic currency and daily sales report can be set afterwards.
 */
using Prism.Interactivity.InteractionRequest;

using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.FiscalModule.Models
{
    /// <summary>
    /// Show create cash transfer confirmation request result container.
    /// </summary>
    public class CreateCashTransferConfirmation : Confirmation
    {
        public Currency DomesticCurrency
        { get; set; }

        /// <summary>
        /// The setter is private, so the operation can only be chosen through the constructor.
        /// </summary>
        public CashTransferType CashTransferOperation
        { get; private set; }

        public DailySalesReport DailySalesReport
        { get; set; }


        public CreateCashTransferConfirmation(CashTransferType cashTransferType)
        {
            CashTransferOperation = cashTransferType;
        }
    }
}
