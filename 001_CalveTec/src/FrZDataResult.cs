/*
 * Plain settable container for one fiscal balance record: its date and number, three document
 * counts and the sales turnover.
 */
using System;

namespace CalveTec
{
    public class FrZDataResult
    {
        public DateTime FiscalBalanceDate { get; set; }
        public int FiscalBalanceNumber { get; set; }
        public int CountPrintedDocuments { get; set; }
        public int CountFiscalDocuments { get; set; }
        public int CountSalesDocuments { get; set; }
        public decimal TurnoverSalesDocuments { get; set; }
    }
}
