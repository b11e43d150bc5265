/*
 * Holds the figures of a daily sales report: counts and amounts for sale, storno, invoice and
 * storno-invoice receipts, along with cancellations, receipt and item discounts, returned items
 * and a VAT summary. The setters are internal, so only code in the adapter assembly fills the
 * object, and callers can only read it.
 */
using System;

namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class DailySalesReportSummary
    {
        public DateTime Date { get; internal set; }

        public int FiscalDayNumber { get; internal set; }

        public int DocumentsCount { get; internal set; }

        public int FiscalReceiptsCount { get; internal set; }

        public int SaleReceiptsCount { get; internal set; }

        public decimal SaleReceiptsAmount { get; internal set; }

        public int StornoReceiptsCount { get; internal set; }

        public decimal StornoReceiptsAmount { get; internal set; }

        public int InvoicesReceiptsCount { get; internal set; }

        public decimal InvoicesReceiptsAmount { get; internal set; }

        public int StornoInvoicesReceiptsCount { get; internal set; }

        public decimal StornoInvoicesReceiptsAmount { get; internal set; }

        public int CancelledSaleReceiptsCount { get; internal set; }

        public int ReceiptsWithReceiptDiscountCount { get; internal set; }

        public decimal ReceiptDiscountAmount { get; internal set; }

        public int ReceiptsWithItemDiscountCount { get; internal set; }

        public decimal ItemsDiscountAmount { get; internal set; }

        public int ReturnedItemsCount { get; internal set; }

        public decimal ReturnedItemsAmount { get; internal set; }

        /// <summary>
        /// Stays null unless code in the assembly sets it, because the class gives it no default.
        /// </summary>
        public VatSummary VatSummary { get; internal set; }

        public decimal InvalidReceiptsCount { get; internal set; }
    }
}
