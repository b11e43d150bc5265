/*
 * Returns the payment types that no ticket payment uses, matching on Number; the payments are read
 * into an array once so each type's check does not re-enumerate them.
 */
using CyroRex.mPOS.Core.Models;

using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Helpers
{
	static class PaymentTypeHelper
	{
		public static PaymentType[] GetMissingPaymentTypes(IEnumerable<PaymentType> allPaymentTypes, IEnumerable<TicketPayment> payments)
		{
			TicketPayment[] ticketPayments = payments.ToArray();

			return allPaymentTypes.Where(pt => !ticketPayments.Any(p => p.PaymentType.Number == pt.Number)).ToArray();
		}
	}
}
