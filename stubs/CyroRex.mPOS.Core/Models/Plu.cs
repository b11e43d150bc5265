// Stand-in for the product's CyroRex.mPOS.Core.Models.Plu: a product of the catalogue (price look-up), with its stock and VAT category.
using System;
using System.Collections.Generic;
using System.Linq;
using CyroRex.Math;
using Newtonsoft.Json;

namespace CyroRex.mPOS.Core.Models
{
    public class Plu : ModelBase<Plu>
    {
        public int Code { get; set; }

        /// <summary>The product's bar codes.</summary>
        public List<string> Codes { get; set; } = new List<string>();

        public string Name { get; set; }

        public string Description { get; set; }

        public string StockName { get; set; }

        public string ArticleCategoryLabel { get; set; }

        public PluType Type { get; set; }

        public string Unit { get; set; }

        /// <summary>The price of one unit, VAT included.</summary>
        public Money RetailPrice { get; set; }

        /// <summary>What the stock holds; null when the stock is not tracked.</summary>
        public Quantity? StockQuantity { get; set; }

        public int VatCategory { get; set; }

        /// <summary>The VAT category per purchase type, where it differs from VatCategory.</summary>
        public PluPurchaseTypes PurchaseTypes { get; set; } = new PluPurchaseTypes();

        public bool IsActive { get; set; } = true;

        public bool IsDiscountAllowed { get; set; } = true;

        public bool IsPriceFixed { get; set; }

        public bool IsSplittable { get; set; }

        public OrderEndpointNames OrderEndpointNames { get; set; } = new OrderEndpointNames();

        /// <summary>The package sold with the product (a box, a bottle deposit); null when none.</summary>
        public PluPackaging Packaging { get; set; }
    }

    public class PluPackaging
    {
        /// <summary>Whether selling the product adds a line of the package product too.</summary>
        public bool UsePackagePluOnSale { get; set; }

        public PluId? PackagePluId { get; set; }
    }

    public class PluPurchaseType
    {
        public PurchaseType PurchaseType { get; set; }

        public int? VatCategory { get; set; }
    }

    public class PluPurchaseTypes : List<PluPurchaseType>
    {
        public PluPurchaseType GetForPurchaseTypeOrDefault(PurchaseType purchaseType) => this.FirstOrDefault(i => i.PurchaseType == purchaseType);
    }

    /// <summary>A product as its code in a stock; the same code in two stocks is two products.</summary>
    public struct PluId : IEquatable<PluId>
    {
        [JsonConstructor]
        public PluId(int code, string stockName)
        {
            Code = code;
            StockName = stockName;
        }

        public int Code { get; }

        public string StockName { get; }

        public static PluId Create(Plu plu)
        {
            if (plu == null)
                throw new ArgumentNullException(nameof(plu));
            return new PluId(plu.Code, plu.StockName);
        }

        public static PluId Create(TicketItemPlu plu)
        {
            if (plu == null)
                throw new ArgumentNullException(nameof(plu));
            return new PluId(plu.Code, plu.StockName);
        }

        public bool Equals(PluId other) => Code == other.Code && StockName == other.StockName;

        public override bool Equals(object obj) => obj is PluId other && Equals(other);

        public override int GetHashCode() => Code ^ (StockName ?? string.Empty).GetHashCode();

        public static bool operator ==(PluId a, PluId b) => a.Equals(b);

        public static bool operator !=(PluId a, PluId b) => !a.Equals(b);

        public override string ToString() => StockName + "/" + Code;
    }
}
