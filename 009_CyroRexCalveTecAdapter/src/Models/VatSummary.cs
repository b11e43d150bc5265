/*
 * Turns the VAT data of an FtVatInfoResult into a read-only list of VatSummaryItem; only the
 * internal constructors create either type.
 */
using System.Collections.Generic;
using System.Linq;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Amounts with VAT and the VAT in them, per VAT index the device reported an amount for.
    /// </summary>
    public sealed class VatSummary
    {
        internal VatSummary(FtVatInfoResult vatInfo)
        {
            // Only an entry whose Item1 is exactly zero is dropped, so a negative total is kept;
            // Item1 becomes PriceWithVat and Item2 VatAmount.
            Items = vatInfo.Data
                .Where(d => d.Value.Item1 != 0)
                .Select(d => new VatSummaryItem(d.Key, d.Value.Item1, d.Value.Item2))
                .ToList()
                .AsReadOnly();
        }

        public IReadOnlyList<VatSummaryItem> Items { get; }
    }

    public sealed class VatSummaryItem
    {
        internal VatSummaryItem(VatIndex vatIndex, decimal priceWithVat, decimal vatAmount)
        {
            VatIndex = vatIndex;
            PriceWithVat = priceWithVat;
            VatAmount = vatAmount;
        }

        public VatIndex VatIndex { get; }

        public decimal PriceWithVat { get; }

        public decimal VatAmount { get; }
    }
}
