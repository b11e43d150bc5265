/*
 * Pairs one payment type with an editable amount limited to two decimal places, and turns a
 * non-zero amount into a ticket payment in the given currency.
 */
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.Math;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;



namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
	internal sealed class PaymentTypeAmountCollectionItem : IPaymentTypeAmountCollectionItem
	{
		public PaymentTypeAmountCollectionItem(PaymentType paymentType)
		{
			PaymentType = paymentType;
			Amount = new BindableNumber { MaxDecimalPlaces = 2 };
		}


		public PaymentType PaymentType { get; }
		public BindableNumber Amount { get; }


		public void Clear()
		{
			Amount.NumericValue = decimal.Zero;
		}

		public bool TryCreateNonZeroTicketPayment(string currencyLabel, out TicketPayment ticketPayment)
		{
			// A zero amount yields no payment and leaves ticketPayment at its default; negative
			// amounts still produce one.
			if (Amount.NumericValue == decimal.Zero)
			{
				ticketPayment = default(TicketPayment);
				return false;
			}

			var moneyInfo = new MoneyInfo(Amount.NumericValue, currencyLabel);
			var ticketPaymentModel = TicketPayment.Create(PaymentType, moneyInfo);
			ticketPayment = ticketPaymentModel;

			return true;
		}
	}
}
