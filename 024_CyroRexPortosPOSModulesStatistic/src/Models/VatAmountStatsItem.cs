/*
 * Pairs a VAT rate with its tax amount and total, both starting as Money created from only the
 * given currency label.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Math;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.Models
{
	public sealed class VatAmountStatsItem
	{
		public VatAmountStatsItem(VatRate vatRate, string currencyLabel)
		{
			VatRate = vatRate;
			VatAmount = new Money(currencyLabel);
			TotalAmount = new Money(currencyLabel);
		}

		public VatRate VatRate { get; }

		public Money VatAmount { get; set; }

		public Money TotalAmount { get; set; }
	}
}
