/*
 * Pairs a fiscal balance date with a ServiceEventType; both properties are freely settable.
 */
using System;

namespace CalveTec
{
    public class FrSerResult
    {
        public DateTime FiscalBalanceDate { get; set; }
        public ServiceEventType Event { get; set; }
    }
}
