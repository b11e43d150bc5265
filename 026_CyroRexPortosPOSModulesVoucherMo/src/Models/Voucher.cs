/*
 * Holds voucher state as returned by the voucher service, plus the rules for putting a voucher on
 * a POS ticket. Activate adds a positively priced item that sells the voucher. ApplyDiscount
 * either sets the ticket's discount rate or adds a negatively priced item. Both run their checks
 * first and refuse a ticket that already holds an item named after the same code. The static
 * helpers recognise such items again by their fixed name prefix and PLU type.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.Models
{
    using System;
    using System.Linq;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.Math;

    public class Voucher
    {
        /// <summary>
        /// Every voucher item's PLU name is this prefix plus the code, which is how duplicates are
        /// detected and codes are recovered from items.
        /// </summary>
        private const string PluNamePrefix = "Poukaz ";

        public DiscountType DiscountType { get; set; }

        public string Code { get; set; }

        public decimal Discount { get; set; }

        public bool IsActivated { get; set; }

        public bool IsUsed { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public string ActivatedBy { get; set; }

        public DateTime? ActivatedAt { get; set; }

        public string DeactivatedBy { get; set; }

        public DateTime? DeactivatedAt { get; set; }

        /// <summary>
        /// A voucher without an expiration date counts as expired, so ApplyDiscount refuses it; one
        /// that expires exactly now is also expired.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                if (this.ExpirationDate.HasValue)
                {
                    return this.ExpirationDate.Value <= DateTime.Now;
                }

                return true;
            }
        }

        /// <summary>
        /// Runs the checks, then applies the discount as its absolute value, so a negative stored
        /// amount still becomes a price reduction.
        /// </summary>
        public void ApplyDiscount(Ticket ticket, Vat vat)
        {
            if (ticket == null) throw new ArgumentNullException(nameof(ticket));
            if (vat == null) throw new ArgumentNullException(nameof(vat));

            this.ThrowIfInapplicable(ticket);

            var absoluteVoucherValue = Math.Abs(this.Discount);

            if (this.DiscountType == DiscountType.Percentual)
            {
                // Adds no ticket item; it sets the ticket's discount rate instead, so a Discount
                // of 10 gives a rate of 10.
                ticket.DiscountRate = absoluteVoucherValue;
            }
            else
            {
                var plu = new mPOS.Core.DTOs.TicketItemPluDto
                {
                    Name = this.GetPluName(),
                    IsDiscountAllowed = false,
                    IsPriceFixed = true,
                    IsSplittable = false,
                    Type = PluType.VoucherApplied,
                    VatInfo = new mPOS.Core.DTOs.VatInfoDto
                    {
                        Category = vat.Category,
                        Rate = vat.Rate,
                    },

                    OrderEndpointNames = new System.Collections.Generic.List<string>()
                }.ToModel();

                // Adds one piece at the negated value, so an absolute voucher of 5 adds an item
                // priced -5 in the ticket's currency.
                var discountTicketItem = new TicketItem
                {
                    Quantity = new Quantity(Decimal.One, "ks"),
                    UnitPriceBrutto = new Money(
                        absoluteVoucherValue * Decimal.MinusOne,
                        ticket.CurrencyLabel),
                    Plu = plu,
                };

                ticket.Items.Add(discountTicketItem);
            }
        }

        /// <summary>
        /// The order of checks decides which error the user sees: duplicate item, not activated,
        /// used, expired, then the 0 to 100 range for percentual discounts.
        /// </summary>
        private void ThrowIfInapplicable(Ticket ticket)
        {
            if (ticket == null) throw new ArgumentNullException(nameof(ticket));

            this.ThrowIfAlreadyAdded(ticket);

            if (!this.IsActivated)
            {
                throw new InvalidOperationException("Poukaz nie je aktivovaný.");
            }

            if (this.IsUsed)
            {
                throw new InvalidOperationException("Poukaz už bol použitý.");
            }

            if (this.IsExpired)
            {
                throw new InvalidOperationException("Poukaz je expirovaný.");
            }

            if (this.DiscountType == DiscountType.Percentual)
            {
                if (this.Discount < decimal.Zero || this.Discount > 100)
                {
                    throw new InvalidOperationException($"Poukaz nastavený na nesprávnu percentuálnu zľavu. Hodnota ({this.Discount}) nie je v rozmedzí 0 až 100.");
                }
            }
        }

        /// <summary>
        /// Sells the voucher by adding one item priced at the discount's absolute value, so a
        /// Discount of 5 gives a price of 5. Unlike ApplyDiscount, it does not check expiry.
        /// </summary>
        public void Activate(Ticket ticket, Vat vat)
        {
            if (ticket == null) throw new ArgumentNullException(nameof(ticket));
            if (vat == null) throw new ArgumentNullException(nameof(vat));

            this.ThrowInInactivable(ticket);

            var plu = new mPOS.Core.DTOs.TicketItemPluDto
            {
                Name = this.GetPluName(),
                IsDiscountAllowed = false,
                IsPriceFixed = true,
                IsSplittable = false,
                Type = mPOS.Core.Models.PluType.VoucherActivated,
                VatInfo = new mPOS.Core.DTOs.VatInfoDto
                {
                    Category = vat.Category,
                    Rate = vat.Rate,
                },

                OrderEndpointNames = new System.Collections.Generic.List<string>()
            };

            var price = new Money(Math.Abs(this.Discount), ticket.CurrencyLabel);
            var voucherPlu = plu.ToModel();

            var ticketItem = new mPOS.Core.Models.TicketItem
            {
                Quantity = new Quantity(System.Decimal.One, "ks"),
                UnitPriceBrutto = price,
                Plu = voucherPlu
            };

            ticket.Items.Add(ticketItem);
        }

        /// <summary>
        /// Allows activation only for a voucher that is neither activated nor used and is not
        /// already on the ticket.
        /// </summary>
        private void ThrowInInactivable(Ticket ticket)
        {
            if (ticket == null) throw new ArgumentNullException(nameof(ticket));

            this.ThrowIfAlreadyAdded(ticket);

            if (this.IsActivated)
            {
                throw new InvalidOperationException("Poukaz už je aktivovaný.");
            }

            if (this.IsUsed)
            {
                throw new InvalidOperationException("Poukaz už bol použitý.");
            }
        }

        /// <summary>
        /// Matches by PLU name only, so an activation item and an applied item for the same code
        /// block each other on one ticket.
        /// </summary>
        private void ThrowIfAlreadyAdded(Ticket ticket)
        {
            if (ticket == null) throw new ArgumentNullException(nameof(ticket));

            var pluName = this.GetPluName();

            if (ticket.Items.Any(i => i.Plu.Name == pluName))
            {
                throw new InvalidOperationException("Poukaz už sa v tomto účte nachádza.");
            }
        }

        private string GetPluName()
        {
            return PluNamePrefix + this.Code;
        }

        /// <summary>
        /// The expected PLU type follows the sign of the net total: zero or more means an
        /// activation item, and negative means an applied one. The name must also carry the prefix.
        /// A zero-priced applied item therefore does not match.
        /// </summary>
        public static bool IsVoucherItem(TicketItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            var plu = item.Plu;
            var expectedType = item.TotalPriceNetto.Amount >= 0 ? PluType.VoucherActivated : PluType.VoucherApplied;

            return plu.Type == expectedType && plu.Name.StartsWith(PluNamePrefix);
        }

        /// <summary>
        /// Strips the prefix from the item's PLU name, so the prefix plus ABC yields ABC; any item
        /// that is not a voucher item throws.
        /// </summary>
        public static string GetVoucherCode(TicketItem item)
        {
            if (!IsVoucherItem(item))
            {
                throw new InvalidOperationException("Invalid item.");
            }

            return item.Plu.Name.Substring(PluNamePrefix.Length);
        }
    }
}
