// Stand-in for the product's CyroRex.mPOS.Core.Models catalogue: article categories, stocks, VAT rates, currencies, payment types and fiscal printers.
using System.Collections.Generic;

namespace CyroRex.mPOS.Core.Models
{
    public class ArticleCategory : ModelBase<ArticleCategory>
    {
        public string Label { get; set; }

        public string Description { get; set; }
    }

    public class Stock : ModelBase<Stock>
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class Vat : ModelBase<Vat>
    {
        public byte Category { get; set; }

        /// <summary>The rate in percent.</summary>
        public decimal Rate { get; set; }
    }

    public class Currency : ModelBase<Currency>
    {
        public string Label { get; set; }

        public string Name { get; set; }

        /// <summary>The domestic currency is the one tickets are priced in.</summary>
        public bool IsDomestic { get; set; }
    }

    public class PaymentType : ModelBase<PaymentType>
    {
        public byte? Number { get; set; }

        public string Description { get; set; }

        public PaymentTypeCategory Category { get; set; }

        public bool IsActive { get; set; } = true;
    }

    public class Fiscal : ModelBase<Fiscal>
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsActive { get; set; } = true;

        /// <summary>A fiscal printer is found by its name.</summary>
        public override string GetId() => Id ?? Name;
    }

    public class Role : ModelBase<Role>
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public List<string> Permissions { get; set; } = new List<string>();
    }
}
