// Stand-in for the product's CyroRex.mPOS.Core.Models.TicketItemPlu: what a ticket line keeps of its product and VAT rate.
using System;
using System.Collections.Generic;
using System.Linq;
using CyroRex.mPOS.Core.Internal;

namespace CyroRex.mPOS.Core.Models
{
    public class TicketItemPlu : IEquatable<TicketItemPlu>
    {
        /// <summary>The product's code; 0 for a line with no catalogue product behind it.</summary>
        public int Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string StockName { get; set; }

        public string ArticleCategoryLabel { get; set; }

        public PluType Type { get; set; }

        public bool IsDiscountAllowed { get; set; }

        public bool IsPriceFixed { get; set; }

        public bool IsSplittable { get; set; }

        public VatInfo VatInfo { get; set; } = new VatInfo();

        [Newtonsoft.Json.JsonIgnore]
        public byte VatCategory => VatInfo?.Category ?? 0;

        /// <summary>The VAT rate in percent.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public decimal VatRate => VatInfo?.Rate ?? decimal.Zero;

        public OrderEndpointNames OrderEndpointNames { get; set; } = new OrderEndpointNames();

        [Newtonsoft.Json.JsonIgnore]
        public bool IsAnonymous => Code == 0;

        public static TicketItemPlu Create(Plu plu, Vat vat)
        {
            if (plu == null)
                throw new ArgumentNullException(nameof(plu));
            if (vat == null)
                throw new ArgumentNullException(nameof(vat));

            return new TicketItemPlu
            {
                Code = plu.Code,
                Name = plu.Name,
                Description = plu.Description,
                StockName = plu.StockName,
                ArticleCategoryLabel = plu.ArticleCategoryLabel,
                Type = plu.Type,
                IsDiscountAllowed = plu.IsDiscountAllowed,
                IsPriceFixed = plu.IsPriceFixed,
                IsSplittable = plu.IsSplittable,
                VatInfo = new VatInfo { Category = vat.Category, Rate = vat.Rate },
                OrderEndpointNames = new OrderEndpointNames(plu.OrderEndpointNames ?? Enumerable.Empty<string>()),
            };
        }

        /// <summary>Two lines hold the same product when its code, stock, name, price rules and VAT are the same.</summary>
        public bool Equals(TicketItemPlu other)
        {
            return other != null
                && Code == other.Code
                && StockName == other.StockName
                && Name == other.Name
                && Type == other.Type
                && IsDiscountAllowed == other.IsDiscountAllowed
                && IsPriceFixed == other.IsPriceFixed
                && IsSplittable == other.IsSplittable
                && VatCategory == other.VatCategory
                && VatRate == other.VatRate;
        }

        public override bool Equals(object obj) => Equals(obj as TicketItemPlu);

        public override int GetHashCode() => Code.GetHashCode() ^ (Name ?? string.Empty).GetHashCode();
    }

    /// <summary>The VAT category and rate (in percent) a ticket line is sold at.</summary>
    public class VatInfo
    {
        public byte Category { get; set; }

        public decimal Rate { get; set; }
    }

    /// <summary>The names of the order endpoints (kitchen, bar printers) a product is sent to.</summary>
    public class OrderEndpointNames : List<string>
    {
        public OrderEndpointNames()
        {
        }

        public OrderEndpointNames(IEnumerable<string> names)
            : base(names ?? Enumerable.Empty<string>())
        {
        }

        public bool IsNullOrEmpty() => Count == 0;
    }
}
