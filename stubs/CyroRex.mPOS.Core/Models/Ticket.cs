// Stand-in for the product's CyroRex.mPOS.Core.Models.Ticket: a sale with its items and payments, and the totals, VAT and amounts due the parts read from it.
using System;
using System.Linq;
using CyroRex.Data;
using CyroRex.Data.DomainModel;
using CyroRex.Math;
using CyroRex.Math.Extensions;
using CyroRex.mPOS.Core.Internal;
using Newtonsoft.Json;

namespace CyroRex.mPOS.Core.Models
{
    public class Ticket : DomainObject, IModel<string>, IDeepCloneable<Ticket>, IVersionableObject
    {
        private string name;
        private CustomerInfo customer;
        private decimal discountRate;
        private UserInfo employee;
        private TicketLocation? location;
        private PurchaseType purchaseType;
        private Money roundingAmount;

        public string Id { get; set; }

        public long Version { get; set; }

        public string Name
        {
            get => name;
            set => SetValue(ref name, value, nameof(Name));
        }

        public DateTime OpenDate { get; set; }

        public string OriginDeviceName { get; set; }

        public string CurrencyLabel { get; set; }

        public PurchaseType PurchaseType
        {
            get => purchaseType;
            set => SetValue(ref purchaseType, value, nameof(PurchaseType));
        }

        public UserInfo Employee
        {
            get => employee;
            set => SetValue(ref employee, value, nameof(Employee));
        }

        public CustomerInfo Customer
        {
            get => customer;
            set
            {
                if (SetValue(ref customer, value, nameof(Customer)))
                    RaisePropertyChanged(nameof(HasCustomer));
            }
        }

        [JsonIgnore]
        public bool HasCustomer => Customer != null;

        /// <summary>
        /// The ticket-wide discount in percent (0 to 100). It applies to each item that allows a
        /// discount and has no discount of its own.
        /// </summary>
        public decimal DiscountRate
        {
            get => discountRate;
            set => SetValue(ref discountRate, value, nameof(DiscountRate));
        }

        public TicketLocation? Location
        {
            get => location;
            set => SetValue(ref location, value, nameof(Location));
        }

        public TicketItems Items { get; set; } = new TicketItems();

        public TicketPayments Payments { get; set; } = new TicketPayments();

        /// <summary>What cash rounding adds to the net total (negative when it rounds down).</summary>
        public Money RoundingAmount
        {
            get => roundingAmount;
            set => SetValue(ref roundingAmount, value, nameof(RoundingAmount));
        }

        public bool IsClosed { get; set; }

        /// <summary>Who, where and when closed the ticket; null while it is open.</summary>
        public TicketCloseInfo CloseInfo { get; set; }

        /// <summary>The items' prices before any discount.</summary>
        [JsonIgnore]
        public Money TotalAmountBrutto => Sum(Items.Select(i => i.TotalPriceBrutto));

        /// <summary>The items' prices after their own or the ticket's discount: what the customer pays before cash rounding.</summary>
        [JsonIgnore]
        public Money TotalAmountNetto => Sum(Items.Select(i => i.GetTotalPriceNetto(DiscountRate)));

        [JsonIgnore]
        public Money TotalAmountNettoRounded => TotalAmountNetto + RoundingAmount;

        [JsonIgnore]
        public Money DiscountAmount => TotalAmountBrutto - TotalAmountNetto;

        [JsonIgnore]
        public uint DiscountedItemsCount => (uint)Items.Count(i => i.GetDiscountRate(DiscountRate) != decimal.Zero);

        /// <summary>All payments in the ticket's currency; change given back is a negative payment.</summary>
        [JsonIgnore]
        public Money PaymentsAmount => Payments.SumToDomesticOrDefault(p => p.Amount, CurrencyLabel);

        /// <summary>The change due: what was paid beyond the rounded total, never negative.</summary>
        public Money GetAmountToReturn()
        {
            var amount = PaymentsAmount - TotalAmountNettoRounded;
            return amount.Amount > decimal.Zero ? amount : Money.Create(CurrencyLabel);
        }

        /// <summary>The items' net prices grouped by VAT rate, each split into base and VAT.</summary>
        public VatSummary GetVatSummary()
        {
            var items = Items
                .GroupBy(i => new { i.Plu?.VatCategory, i.Plu?.VatRate })
                .Select(g => VatSummaryItem.Create(g.Key.VatCategory ?? 0, g.Key.VatRate ?? decimal.Zero, Sum(g.Select(i => i.GetTotalPriceNetto(DiscountRate)))))
                .OrderBy(i => i.VatCategory)
                .ToList();
            return new VatSummary(items, CurrencyLabel);
        }

        public string GetId() => Id;

        object IModel.GetId() => Id;

        public long GetVersion() => Version;

        public bool HasLowerVersionThan(Ticket other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));
            return Version < other.Version;
        }

        /// <summary>
        /// A ticket is valid with a currency, an employee and valid items priced in its currency.
        /// </summary>
        public CyroRex.Validation.ValidationResult Validate()
        {
            var failures = new System.Collections.Generic.List<CyroRex.Validation.MemberValidationFailure>();
            if (string.IsNullOrEmpty(CurrencyLabel))
                failures.Add(new CyroRex.Validation.MemberValidationFailure(nameof(CurrencyLabel), "The ticket has no currency."));
            if (Employee == null)
                failures.Add(new CyroRex.Validation.MemberValidationFailure(nameof(Employee), "The ticket has no employee."));
            foreach (var item in Items)
            {
                if (!item.IsValid)
                    failures.Add(new CyroRex.Validation.MemberValidationFailure(nameof(Items), $"The item '{item.Plu?.Name}' has no product, unit or price."));
                else if (!string.IsNullOrEmpty(item.UnitPriceBrutto.CurrencyLabel) && item.UnitPriceBrutto.CurrencyLabel != CurrencyLabel)
                    failures.Add(new CyroRex.Validation.MemberValidationFailure(nameof(Items), $"The item '{item.Plu.Name}' is priced in {item.UnitPriceBrutto.CurrencyLabel}, not in {CurrencyLabel}."));
            }
            return CyroRex.Validation.ValidationResult.Create(failures);
        }

        public Ticket DeepClone() => JsonCopy.To<Ticket>(this);

        object IDeepCloneable.DeepClone() => DeepClone();

        private Money Sum(System.Collections.Generic.IEnumerable<Money> amounts)
        {
            return Money.Create(CurrencyLabel) + (amounts.Sum(m => m) ?? Money.Create(CurrencyLabel));
        }
    }
}
