// Stand-in for the product's CyroRex.mPOS.Core.Models VAT summary: amounts per VAT rate, each with the VAT it holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyroRex.Math;
using Newtonsoft.Json;

namespace CyroRex.mPOS.Core.Models
{
    /// <summary>A VAT rate in percent.</summary>
    public struct VatRate : IEquatable<VatRate>, IComparable<VatRate>, IFormattable
    {
        [JsonConstructor]
        public VatRate(decimal value)
        {
            Value = value;
        }

        public decimal Value { get; }

        public static explicit operator VatRate(decimal value) => new VatRate(value);

        public static implicit operator decimal(VatRate rate) => rate.Value;

        public bool Equals(VatRate other) => Value == other.Value;

        public override bool Equals(object obj) => obj is VatRate other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        public int CompareTo(VatRate other) => Value.CompareTo(other.Value);

        public string ToString(string format, IFormatProvider formatProvider) => Value.ToString(format, formatProvider);

        public override string ToString() => Value.ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>The amount sold at one VAT rate, VAT included, and the VAT it holds.</summary>
    public class VatSummaryItem
    {
        public byte VatCategory { get; set; }

        public VatRate Rate { get; set; }

        /// <summary>The amount, VAT included.</summary>
        public Money Amount { get; set; }

        public Money VatAmount { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public Money BaseAmount => Amount - VatAmount;

        /// <summary>
        /// The VAT held in an amount that includes it: amount × rate / (100 + rate), rounded to
        /// cents.
        /// </summary>
        public static VatSummaryItem Create(byte vatCategory, decimal rate, Money amount)
        {
            var vat = amount * (rate / (100m + rate));
            return new VatSummaryItem { VatCategory = vatCategory, Rate = (VatRate)rate, Amount = amount, VatAmount = vat.Round(2) };
        }
    }

    public class VatSummary : IEnumerable<VatSummaryItem>
    {
        private readonly List<VatSummaryItem> items;

        public VatSummary(IEnumerable<VatSummaryItem> items, string currencyLabel)
        {
            this.items = (items ?? Enumerable.Empty<VatSummaryItem>()).ToList();
            CurrencyLabel = currencyLabel;
        }

        public string CurrencyLabel { get; }

        public Money TotalAmount => items.Aggregate(Money.Create(CurrencyLabel), (sum, i) => sum + i.Amount);

        public Money TotalVatAmount => items.Aggregate(Money.Create(CurrencyLabel), (sum, i) => sum + i.VatAmount);

        /// <summary>A new summary with both summaries' amounts, added up per VAT rate; neither summary changes.</summary>
        public VatSummary Add(VatSummary other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));

            var merged = items.Concat(other.items)
                .GroupBy(i => i.Rate)
                .Select(g => new VatSummaryItem
                {
                    VatCategory = g.First().VatCategory,
                    Rate = g.Key,
                    Amount = g.Aggregate(Money.Create(CurrencyLabel), (sum, i) => sum + i.Amount),
                    VatAmount = g.Aggregate(Money.Create(CurrencyLabel), (sum, i) => sum + i.VatAmount),
                })
                .OrderBy(i => i.Rate)
                .ToList();
            return new VatSummary(merged, CurrencyLabel ?? other.CurrencyLabel);
        }

        public IEnumerator<VatSummaryItem> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
