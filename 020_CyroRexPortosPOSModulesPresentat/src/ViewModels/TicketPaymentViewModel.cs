/*
 * Presents one payment with its amount as an editable string, a currency label and a payment type.
 * Editing the amount builds a new TicketPayment from the old payment type and the updated
 * MoneyInfo and swaps it in; the model is replaced, not changed in place. The TicketPayment setter
 * raises change notices for the fields that differ and then for all properties. DeepClone puts the
 * same underlying payment into a new view model.
 */
using CyroRex.Data;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Math;
using System.Linq.Expressions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    public sealed class TicketPaymentViewModel : ViewModelBase, IViewModel<TicketPayment>, IDeepCloneable<TicketPaymentViewModel>
    {
        private TicketPayment ticketPayment;
        private string amount;
        
        public TicketPaymentViewModel(TicketPayment ticketPayment)
            : base(TicketPaymentViewModelValidator.Instance)
        {
            this.TicketPayment = ticketPayment;
        }

        private TicketPayment TicketPayment
        {
            get { return this.ticketPayment;  }
            set
            {
                TicketPayment oldValue = this.ticketPayment;

                this.ticketPayment = value;
                this.OnTicketPaymentChanged(oldValue, value);

                this.RaiseAllPropertiesChanged();
            }
        }

        public bool IsDefault
        {
            // True only when the amount is exactly zero.
            get { return this.ticketPayment.Amount.Amount == decimal.Zero;  }
        }

        public string CurrencyLabel
        {
            get { return this.TicketPayment.Amount.CurrencyLabel; }
        }

        public string Amount
        {
            get { return this.GetMoneyInfoAmount(ref this.amount, this.TicketPayment, m => m.Amount, nameof(this.Amount)); }
            set
            {
                TicketPayment oldValue = this.TicketPayment;
                MoneyInfo oldMoneyInfo = this.TicketPayment.Amount;

                TicketPaymentTypeInfo oldPaymentType = oldValue.PaymentType;

                // SetMoneyInfoAmount takes the MoneyInfo by ref, and whatever it leaves there
                // becomes the new payment's amount.
                this.SetMoneyInfoAmount(ref this.amount, ref oldMoneyInfo, value);

                var newPayment = new TicketPayment(oldPaymentType, oldMoneyInfo);

                this.TicketPayment = newPayment;

                this.RaisePropertyChanged(nameof(this.Amount));
            }
        }

        public TicketPaymentTypeInfo PaymentType
        {
            get { return this.TicketPayment.PaymentType; }
        }

        private void OnTicketPaymentChanged(TicketPayment oldPayment, TicketPayment newPayment)
        {
            if (oldPayment.Amount != newPayment.Amount)
            {
                this.RaisePropertyChanged(nameof(this.Amount));
            }

            if (oldPayment.PaymentType != newPayment.PaymentType)
            {
                this.RaisePropertyChanged(nameof(this.PaymentType));
            }
        }

        public void SetTicketPayment(TicketPayment ticketPayment)
        {
            this.TicketPayment = ticketPayment;
        }

        public TicketPayment GetUnderlyingModel()
        {
            return this.TicketPayment;
        }

        /// <summary>
        /// The TicketPayment itself is not cloned; the new view model wraps the same reference.
        /// </summary>
        public TicketPaymentViewModel DeepClone()
        {
            var res = new TicketPaymentViewModel(this.GetUnderlyingModel());

            return res;
        }

        /// <summary>
        /// The non-generic interface member forwards to the typed clone.
        /// </summary>
        object IDeepCloneable.DeepClone()
        {
            return this.DeepClone();
        }
    }
}
