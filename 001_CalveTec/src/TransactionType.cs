/*
 * Transaction kinds grouped by tens: sales 0 to 2, invoices 10 and 11, money in and out 20 and 21,
 * non-fiscal 30.
 */
using System;

namespace CalveTec
{
    /// <summary>
    /// Type of transaction Strana 38
    /// </summary>
    public enum TransactionType
    {
        SalesDocument = 0,

        StornoSalesDocument = 1,

        Return = 2,

        Invoice = 10,

        StornoInvoice = 11,

        MoneyIn = 20,

        MoneyOut = 21,

        NonFiscalDocument = 30
    }
}
