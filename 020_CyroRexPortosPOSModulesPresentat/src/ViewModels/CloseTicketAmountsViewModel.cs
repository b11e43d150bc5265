/*
 * Works out the amounts shown while a ticket is being closed, and writes the chosen payments back
 * to the ticket. SetTicket takes the amount to pay from the ticket and derives two forms of it: an
 * unrounded one for cashless payment and a rounded one for cash. After that, AmountToReturn is
 * recomputed whenever the typed received amount changes, when the total of the per-type payment
 * collection changes, and when the payment mode is toggled. Single-payment mode treats the typed
 * amount as cash, while multi-payment mode takes its cash and cashless totals from the collection.
 * SetTicket is expected to run before the other members, since every recalculation reads
 * AmountToPay and its currency label.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using CyroRex.Math;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models;
using Prism.Commands;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    internal class CloseTicketAmountsViewModel : ViewModelBase, ICloseTicketAmountsViewModel
    {
        private Money amountToPay;
        private Money amountToPayByCash;
        private Money amountToPayCashless;
        private Money amountToReturn;
        /// <summary>
        /// Chooses which source the toggle recalculates from. The two change handlers ignore it and
        /// each recalculates from its own source.
        /// </summary>
        private bool isMultiPaymentModeActive;

        private readonly IRoundingService roundingService;

        public CloseTicketAmountsViewModel(IPaymentTypeAmountCollection paymentTypeAmounts, IRoundingService roundingService)
        {
            this.roundingService = roundingService ?? throw new ArgumentNullException(nameof(roundingService));

            this.PaymentTypeAmounts = paymentTypeAmounts ?? throw new ArgumentNullException(nameof(paymentTypeAmounts));
            // Any change to the collection's total recomputes AmountToReturn from the collection,
            // whatever the current mode.
            this.PaymentTypeAmounts.TotalAmountChanged += this.OnTotalPaymentTypeAmountChanged;

            // The received amount allows at most two decimal places, and its change event drives
            // the single-payment recalculation.
            this.AmountReceived = new BindableNumber { MaxDecimalPlaces = 2 };
            this.AmountReceived.NumericValueChanged += this.OnAmountReceivedChanged;

            this.TogglePaymentModeCommand = new DelegateCommand(this.OnTogglePaymentMode);
        }

        public Money AmountToPay
        {
            get => this.amountToPay;
            private set => this.SetValue(ref this.amountToPay, value);
        }

        public Money AmountToPayByCash
        {
            get => this.amountToPayByCash;
            private set => this.SetValue(ref this.amountToPayByCash, value);
        }

        public Money AmountToPayCashless
        {
            get => this.amountToPayCashless;
            private set => this.SetValue(ref this.amountToPayCashless, value);
        }

        public BindableNumber AmountReceived { get; }

        public IPaymentTypeAmountCollection PaymentTypeAmounts { get; }

        public Money AmountToReturn
        {
            get => this.amountToReturn;
            private set => this.SetValue(ref this.amountToReturn, value);
        }

        public bool IsMultiPaymentModeActive
        {
            get => this.isMultiPaymentModeActive;
            private set => this.SetValue(ref this.isMultiPaymentModeActive, value);
        }

        public ICommand TogglePaymentModeCommand { get; }

        private void OnTotalPaymentTypeAmountChanged(object sender, decimal totalPaymentTypeAmount)
        {
            this.RecalculateAmountToReturnByPayments();
        }

        /// <summary>
        /// Wraps the collection's cash and cashless totals in Money with the currency label of
        /// AmountToPay, so the subtraction in RecalculateAmountToReturn works in one currency.
        /// </summary>
        private void RecalculateAmountToReturnByPayments()
        {
            var amountToPayCurrencyLabel = this.amountToPay.CurrencyLabel;

            var totalCashAmountReceived = this.PaymentTypeAmounts.GetTotalCashAmount();
            var totalCashlessAmountReceived = this.PaymentTypeAmounts.GetTotalCashlessAmount();

            this.RecalculateAmountToReturn(new Money(totalCashAmountReceived, amountToPayCurrencyLabel),
                                           new Money(totalCashlessAmountReceived, amountToPayCurrencyLabel));
        }

        private void OnAmountReceivedChanged(object sender, decimal amountReceived)
        {
            this.RecalculateAmountToReturnByReceivedAmount();
        }

        /// <summary>
        /// In single payment the typed amount counts wholly as cash and nothing counts as cashless,
        /// so the whole amount to pay gets rounded.
        /// </summary>
        private void RecalculateAmountToReturnByReceivedAmount()
        {
            var amountToPayCurrencyLabel = this.amountToPay.CurrencyLabel;
            this.RecalculateAmountToReturn(new Money(this.AmountReceived.NumericValue, amountToPayCurrencyLabel),
                                           new Money(decimal.Zero, amountToPayCurrencyLabel));
        }

        /// <summary>
        /// Only the part left after cashless payments is rounded. The sign is flipped so that a
        /// positive result is change to hand back and a negative one is money still owed. Example:
        /// if RoundAmount turns 10.37 into 10.40 and 20.00 cash arrives with nothing cashless,
        /// (10.40 − 20.00) × −1 gives 9.60 to return.
        /// </summary>
        private void RecalculateAmountToReturn(Money totalCashAmountReceived, Money totalCashlessAmountReceived)
        {
            var amountWithoutCashLessTypes = this.roundingService.RoundAmount(this.AmountToPay - totalCashlessAmountReceived);
            this.AmountToReturn = (amountWithoutCashLessTypes - totalCashAmountReceived) * decimal.MinusOne;
        }

        /// <summary>
        /// Flips the mode first, then recalculates from the source that belongs to the mode just
        /// entered.
        /// </summary>
        private void OnTogglePaymentMode()
        {
            this.IsMultiPaymentModeActive = !this.IsMultiPaymentModeActive;
            if (this.IsMultiPaymentModeActive)
            {
                this.RecalculateAmountToReturnByPayments();
            }
            else
            {
                this.RecalculateAmountToReturnByReceivedAmount();
            }
        }

        public void SetTicket(ITicketViewModel ticket)
        {
            if (ticket == null) throw new ArgumentNullException(nameof(ticket));

            var amount = ticket.TotalAmountNetto;
            // Set before AmountReceived below, because any recalculation reads this amount and its
            // currency label.
            this.AmountToPay = amount;
            // Cashless payments are charged the exact, unrounded total.
            this.AmountToPayCashless = amount;
            // Cash has to cover the rounded total instead.
            this.AmountToPayByCash = this.roundingService.RoundAmount(amount);

            // Prefills the received field with the rounded cash amount, formatted with two
            // decimals in the current UI culture.
            this.AmountReceived.StringValue = this.AmountToPayByCash.Amount.ToString("N2", System.Globalization.CultureInfo.CurrentUICulture);
            // Reset to zero in the ticket's currency after the prefill, so it replaces whatever a
            // received-amount change may have computed.
            this.AmountToReturn = Money.Create(ticket.CurrencyLabel);

            // A ticket that already has payments opens in multi-payment mode, with those amounts
            // loaded into the collection.
            if (ticket.HasPayments)
            {
                this.PaymentTypeAmounts.BindAmountsFrom(ticket.Payments);
                this.IsMultiPaymentModeActive = true;
            }
        }

        public Task EnsureDataLoaded()
        {
            return this.PaymentTypeAmounts.EnsureDataLoaded();
        }

        /// <summary>
        /// Invalid input in the received field blocks every category. Cash needs at least the
        /// rounded cash amount: against 10.40, a received 10.40 passes and 10.39 fails. Cashless
        /// and credit card always pass, and any other category returns false.
        /// </summary>
        public bool CanBePaidBySinglePayment(PaymentTypeCategory category)
        {
            if (this.AmountReceived.IsValid() == false)
            {
                return false;
            }

            var amountReceived = this.AmountReceived.NumericValue;
            switch (category)
            {
                case PaymentTypeCategory.Cash:
                    return amountReceived >= this.AmountToPayByCash.Amount;
                case PaymentTypeCategory.Cashless:
                case PaymentTypeCategory.CreditCard:
                    return true;

                default: return false;
            }
        }

        public void BindSinglePaymentTo(ITicketViewModel ticket, PaymentType paymentType, PaymentType diffPaymentType)
        {
            if (ticket == null) throw new ArgumentNullException(nameof(ticket));
            if (paymentType == null) throw new ArgumentNullException(nameof(paymentType));

            var paymentViewModels = ticket.Payments;
            // Any existing payments are dropped before the single payment is built.
            paymentViewModels.Clear();

            var category = paymentType.Category;
            var amountToBePaid = this.AmountToPay;
            var currencyLabel = amountToBePaid.CurrencyLabel;

            MoneyInfo paymentAmount;
            TicketPayment? diffPayment;
            Money roundingAmount;

            switch (category)
            {
                case PaymentTypeCategory.Cash:
                    var cashAmountReceived = this.AmountReceived.NumericValue;

                    paymentAmount = new MoneyInfo(cashAmountReceived, currencyLabel);

                    // The difference entry is the negated change, so 9.60 to return is recorded as
                    // −9.60 under diffPaymentType. Zero change gives no entry.
                    var diffPaymentAmount = this.AmountToReturn * decimal.MinusOne;
                    diffPayment = diffPaymentAmount.Amount != decimal.Zero
                                    ? TicketPayment.Create(diffPaymentType, MoneyInfo.Create(diffPaymentAmount))
                                    : (TicketPayment?)null;

                    // Rounding is taken from the full amount to pay, because the whole ticket is
                    // settled in cash here.
                    roundingAmount = this.roundingService.GetRoundingAmount(amountToBePaid);

                    break;
                case PaymentTypeCategory.Cashless:
                case PaymentTypeCategory.CreditCard:
                    // Card-type payments use the unrounded amount, so they get no difference entry
                    // and zero rounding.
                    paymentAmount = MoneyInfo.Create(this.AmountToPayCashless);
                    diffPayment = null;
                    roundingAmount = Money.Create(currencyLabel);

                    break;
                // Categories other than cash, cashless and credit card throw.
                default: throw new NotImplementedException();
            }

            ticket.RoundingAmount = roundingAmount;
            // A zero payment, such as nothing typed for cash, adds no entry.
            if (paymentAmount.Amount != decimal.Zero)
            {
                var paymentViewModel = new TicketPaymentViewModel(TicketPayment.Create(paymentType, paymentAmount));
                paymentViewModels.Add(paymentViewModel);
            }

            if (diffPayment.HasValue)
            {
                if (diffPayment.Value.Amount.Amount != decimal.Zero)
                {
                    var diffPaymentViewModel = new TicketPaymentViewModel(diffPayment.Value);
                    paymentViewModels.Add(diffPaymentViewModel);
                }
            }
        }

        /// <summary>
        /// Accepted only when nothing is still owed, meaning the entered payments cover the rounded
        /// remainder.
        /// </summary>
        public bool CanBePaidByMultiPayment()
        {
            return this.AmountToReturn.Amount >= decimal.Zero;
        }

        /// <summary>
        /// Rebuilds the payments from the collection and adds the negated change when it is
        /// nonzero. Rounding is taken from the amount left after cashless payments, matching how
        /// RecalculateAmountToReturn rounds.
        /// </summary>
        public void BindPaymentsTo(ITicketViewModel ticket, PaymentType diffPaymentType)
        {
            if (ticket == null) throw new ArgumentNullException(nameof(ticket));
            if (diffPaymentType == null) throw new ArgumentNullException(nameof(diffPaymentType));

            var currencyLabel = ticket.CurrencyLabel;

            var paymentViewModels = ticket.Payments;
            paymentViewModels.Clear();

            this.PaymentTypeAmounts.BindAmountsTo(paymentViewModels, currencyLabel);

            var diffPaymentAmount = this.AmountToReturn * decimal.MinusOne;
            if (diffPaymentAmount.Amount != decimal.Zero)
            {
                var diffPaymentViewModel = new TicketPaymentViewModel(TicketPayment.Create(diffPaymentType, MoneyInfo.Create(diffPaymentAmount)));
                paymentViewModels.Add(diffPaymentViewModel);
            }

            var totalCashlessAmount = this.PaymentTypeAmounts.GetTotalCashlessAmount();
            var amountToBePaid = this.AmountToPay - totalCashlessAmount;
            ticket.RoundingAmount = this.roundingService.GetRoundingAmount(amountToBePaid);
        }

        /// <summary>
        /// Resets the input and the mode, but leaves AmountToPay and AmountToReturn as they are.
        /// </summary>
        public void Clear()
        {
            this.AmountReceived.NumericValue = decimal.Zero;
            this.PaymentTypeAmounts.Clear();
            this.IsMultiPaymentModeActive = false;
        }
    }
}
