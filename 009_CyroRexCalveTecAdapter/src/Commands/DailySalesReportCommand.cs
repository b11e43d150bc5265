using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;
using CyroRex.CalveTecAdapter.Models;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class DailySalesReportCommand : ICommand<DailySalesReportSummary>
	{
		/// <summary>
		/// Prints the Z report, which closes the fiscal day, then reads the totals of the day it closed.
		/// </summary>
		public async Task<DailySalesReportSummary> ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			await service.FzRepAsync(cancellationToken).ConfigureAwait(false);

			var zData = await service.FtGetLastZDataAsync(cancellationToken).ConfigureAwait(false);

			return ParseResponse(zData.Data);
		}

		/// <summary>
		/// Fields: date (yyyyMMdd), fiscal day number, documents, fiscal receipts, then count and amount of
		/// sale receipts, storno receipts, invoices and storno invoices, cancelled sale receipts, count and
		/// amount of receipt discounts, of item discounts and of returned items, invalid receipts; then the
		/// day's VAT in the layout of FTVATINFO (five amounts with VAT, then the VAT in them).
		/// </summary>
		private static DailySalesReportSummary ParseResponse(string[] data)
		{
			if (data.Length < 29) throw new InvalidOperationException($"At least 29 values expected in result. Got {data.Length}.");

			int Count(int index) => int.Parse(data[index], CultureInfo.InvariantCulture);
			decimal Amount(int index) => decimal.Parse(data[index], NumberStyles.Number, CultureInfo.InvariantCulture);

			return new DailySalesReportSummary
			{
				Date = DateTime.ParseExact(data[0], "yyyyMMdd", CultureInfo.InvariantCulture),
				FiscalDayNumber = Count(1),
				DocumentsCount = Count(2),
				FiscalReceiptsCount = Count(3),
				SaleReceiptsCount = Count(4),
				SaleReceiptsAmount = Amount(5),
				StornoReceiptsCount = Count(6),
				StornoReceiptsAmount = Amount(7),
				InvoicesReceiptsCount = Count(8),
				InvoicesReceiptsAmount = Amount(9),
				StornoInvoicesReceiptsCount = Count(10),
				StornoInvoicesReceiptsAmount = Amount(11),
				CancelledSaleReceiptsCount = Count(12),
				ReceiptsWithReceiptDiscountCount = Count(13),
				ReceiptDiscountAmount = Amount(14),
				ReceiptsWithItemDiscountCount = Count(15),
				ItemsDiscountAmount = Amount(16),
				ReturnedItemsCount = Count(17),
				ReturnedItemsAmount = Amount(18),
				InvalidReceiptsCount = Amount(19),
				VatSummary = new VatSummary(new FtVatInfoResult(data.Skip(20).ToArray()))
			};
		}
	}
}
