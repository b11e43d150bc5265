/*
 * Extension methods that attach a customer to a ticket and record payments against it. Due and
 * return payments are sized from the ticket's totals and are added only when that amount is
 * positive. Every AddPayment overload appends one TicketPayment to Payments and returns it. The
 * PaymentType overloads first convert the amount to MoneyInfo and reject inactive types.
 */
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using System;

namespace CyroRex.Portos.POS.Infrastructure.Extensions
{
	public static class TicketExtensions
	{
		public static void SetCustomer(this Ticket ticket, Customer customer)
		{
			if (ticket is null)
				throw new ArgumentNullException(nameof(ticket));

			var customerInfo = CustomerInfo.Create(customer);
			ticket.Customer = customerInfo;
			// The customer's discount rate is copied onto the ticket as a value.
			ticket.DiscountRate = customer.DiscountRate;
		}

		public static void UnsetCustomer(this Ticket ticket)
		{
			if (ticket is null)
				throw new ArgumentNullException(nameof(ticket));

			// With no customer set, the discount rate is left as it is.
			if (ticket.HasCustomer)
			{
				ticket.Customer = null;
				ticket.DiscountRate = decimal.Zero;
			}
		}

		public static TicketPayment? AddDuePayment(this Ticket self, PaymentType paymentType)
		{
			Money amountToPay = GetAmountToPay(self);

			TicketPayment? payment = null;
			if (amountToPay.Amount > decimal.Zero)
			{
				payment = self.AddPayment(paymentType, amountToPay);
			}

			return payment;
		}

		public static TicketPayment? AddReturnPayment(this Ticket self, PaymentType paymentType)
		{
			Money amountToReturn = self.GetAmountToReturn();

			TicketPayment? payment = null;
			if (amountToReturn.Amount > decimal.Zero)
			{
				// The amount is negated so a return is stored as a negative payment: an amount to
				// return of 5 becomes a payment of -5.
				payment = self.AddPayment(paymentType, amountToReturn * decimal.MinusOne);
			}

			return payment;
		}

		/// <summary>
		/// No active check is made on this path; the payment type info is used as given.
		/// </summary>
		public static TicketPayment AddPayment(this Ticket self, TicketPaymentTypeInfo paymentTypeInfo, decimal amount)
		{
			var moneyInfo = new MoneyInfo(amount, self.CurrencyLabel);
			var ticketPayment = new TicketPayment(paymentTypeInfo, moneyInfo);

			self.Payments.Add(ticketPayment);

			return ticketPayment;
		}

		public static TicketPayment AddPayment(this Ticket self, PaymentType paymentType, decimal amount)
		{
			var moneyInfo = new MoneyInfo(amount, self.CurrencyLabel);
			return self.AddPayment(paymentType, moneyInfo);
		}

		public static TicketPayment AddPayment(this Ticket self, PaymentType paymentType, Money amount)
		{
			// This overload keeps the Money's own currency, while the decimal overload takes the
			// ticket's currency label.
			var moneyInfo = new MoneyInfo(amount);
			return self.AddPayment(paymentType, moneyInfo);
		}

		public static TicketPayment AddPayment(this Ticket self, PaymentType paymentType, MoneyInfo amount)
		{
			if (paymentType is null)
				throw new ArgumentNullException(nameof(paymentType));

			if (!paymentType.IsActive)
				throw new InvalidOperationException("Payment type is not active.");

			_ = self.CurrencyLabel;

			var paymentTypeInfo = TicketPaymentTypeInfo.Create(paymentType);
			var ticketPayment = new TicketPayment(paymentTypeInfo, amount);

			self.Payments.Add(ticketPayment);

			return ticketPayment;
		}

		public static Money GetAmountToPay(this Ticket self)
		{
			Money dueAmount = self.TotalAmountNetto - self.PaymentsAmount;

			var zeroAmount = Money.Create(dueAmount.CurrencyLabel);
			// A due amount below the floor is replaced: with a net total of 100 and payments of
			// 120, due is -20, so the Money.Create value for that currency is returned instead.
			return dueAmount >= zeroAmount ? dueAmount : zeroAmount;
		}
	}
}
