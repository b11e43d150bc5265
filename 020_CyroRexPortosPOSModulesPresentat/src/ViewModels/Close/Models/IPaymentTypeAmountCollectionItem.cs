using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    /// <summary>
    /// The amount entered for one payment type.
    /// </summary>
    internal interface IPaymentTypeAmountCollectionItem
    {
        PaymentType PaymentType { get; }

        BindableNumber Amount { get; }

        void Clear();

        bool TryCreateNonZeroTicketPayment(string currencyLabel, out TicketPayment ticketPayment);
    }
}
