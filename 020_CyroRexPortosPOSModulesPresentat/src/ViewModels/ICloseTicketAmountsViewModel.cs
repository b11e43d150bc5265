/*
 * Describes the amounts for a ticket being closed: they are seeded from a ticket, the derived
 * cash, cashless and change figures are exposed with change notification, and single or multi
 * payments are written back to the ticket.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using CyroRex.Math;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    internal interface ICloseTicketAmountsViewModel : INotifyPropertyChanged
    {
        Money AmountToPay { get; }
        Money AmountToPayByCash { get; }
        Money AmountToPayCashless { get; }
        BindableNumber AmountReceived { get; }
        IPaymentTypeAmountCollection PaymentTypeAmounts { get; }
        Money AmountToReturn { get; }

        bool IsMultiPaymentModeActive { get; }

        ICommand TogglePaymentModeCommand { get; }

        /// <summary>
        /// Expected before the Can and Bind members, which read the amounts it sets.
        /// </summary>
        void SetTicket(ITicketViewModel ticket);
        Task EnsureDataLoaded();

        bool CanBePaidBySinglePayment(PaymentTypeCategory category);

        void BindSinglePaymentTo(ITicketViewModel ticket, PaymentType paymentType, PaymentType diffPaymentType);

        bool CanBePaidByMultiPayment();
        void BindPaymentsTo(ITicketViewModel ticket, PaymentType diffPaymentType);

        void Clear();
    }
}
