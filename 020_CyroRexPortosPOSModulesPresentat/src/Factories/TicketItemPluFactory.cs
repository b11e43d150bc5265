/*
 * Builds ticket item product data from Plu records, looking up the Vat each one needs from the vat
 * manager. The Vat category comes from the Plu's entry for the purchase type when there is one,
 * otherwise from the Plu itself, and a category with no matching Vat throws. It also builds fixed
 * customer-credit lines that use a zero-rate Vat. It also builds packaging ticket items whose
 * quantity is rounded away from zero to whole units.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.Math;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories
{
    public class TicketItemPluFactory : ITicketItemPluFactory
    {
        private readonly IVatManager vatManager;
        private readonly IPluManager pluManager;

        public TicketItemPluFactory(IVatManager vatManager, IPluManager pluManager)
        {
            this.vatManager = vatManager ?? throw new ArgumentNullException(nameof(vatManager));
            this.pluManager = pluManager ?? throw new ArgumentNullException(nameof(pluManager));
        }

        public async Task<TicketItemPlu> CreateAsync(Plu plu, PurchaseType purchaseType, CancellationToken cancellationToken)
        {
            if (plu is null)
            {
                throw new ArgumentNullException(nameof(plu));
            }

            // A purchase-type entry overrides the Plu's own category; a null PurchaseTypes list or
            // no entry for this type falls back to plu.VatCategory.
            int vatCategory = plu.PurchaseTypes?.GetForPurchaseTypeOrDefault(purchaseType)?.VatCategory ?? plu.VatCategory;

            var vat = await GetVatAsync((byte)vatCategory, cancellationToken).ConfigureAwait(false);

            if (vat is null)
            {
                throw new InvalidOperationException($"Sadzba DPH číslo {vatCategory} nebola nájdená.");
            }

            return TicketItemPlu.Create(plu, vat);
        }

        private async Task<Vat> GetVatAsync(byte vatCategory, CancellationToken cancellationToken)
        {
            var vats = await vatManager.GetAllAsync(cancellationToken).ConfigureAwait(false);

            // SingleOrDefault returns null when no Vat has the category and throws when more than
            // one does.
            return vats.SingleOrDefault(v => v.Category == vatCategory);
        }


        public Task<TicketItemPluDto> CreateCustomerCreditConsumptionAsync(CancellationToken cancellationToken) => CreateCustomerCreditItemAsync("Spotreba kreditu", cancellationToken);

        public Task<TicketItemPluDto> CreateCustomerCreditIncreaseAsync(CancellationToken cancellationToken) => CreateCustomerCreditItemAsync("Navýšenie kreditu", cancellationToken);

        private async Task<TicketItemPluDto> CreateCustomerCreditItemAsync(string name, CancellationToken cancellationToken)
        {
            // Uses the zero-rate Vat with the lowest category; First throws
            // InvalidOperationException if no Vat has rate 0.
            var vat = (await vatManager.GetAllAsync(cancellationToken).ConfigureAwait(false)).OrderBy(v => v.Category).First(v => v.Rate == 0);
            var ticketItemPluDto = CreateAnonymousPluDto(vat);

            // The line gets the caller's fixed name, allows no discount, has a fixed price and can
            // be split.
            ticketItemPluDto.Name = name;
            ticketItemPluDto.Type = PluType.FoodAndBeverageService;
            ticketItemPluDto.IsDiscountAllowed = false;
            ticketItemPluDto.IsPriceFixed = true;
            ticketItemPluDto.IsSplittable = true;

            return ticketItemPluDto;
        }

        public async Task<TicketItem> CreatePackagingTicketItemAsync(PluId pluId, PurchaseType purchaseType, decimal itemQuantityAmount, CancellationToken cancellationToken)
        {
            // Here the Vat is found with FirstOrDefault, so duplicate categories pick the first
            // match instead of throwing.
            var plu = await pluManager.GetAsync(pluId, cancellationToken).ConfigureAwait(false);
            var vats = await vatManager.GetAllAsync(cancellationToken).ConfigureAwait(false);

            int vatCategory = plu.PurchaseTypes?.GetForPurchaseTypeOrDefault(purchaseType)?.VatCategory ?? plu.VatCategory;

            var vat = vats.FirstOrDefault(i => i.Category == (byte)vatCategory);

            if (vat is null)
            {
                throw new InvalidOperationException($"Trieda DPH číslo {vatCategory} nebola nájdená.");
            }

            var ticketItemPlu = TicketItemPlu.Create(plu, vat);
            // Rounds away from zero to whole units: 1.2 becomes 2, -1.2 becomes -2, and 0 stays 0.
            decimal quantityAmount = itemQuantityAmount > 0 ? System.Math.Ceiling(itemQuantityAmount) : System.Math.Floor(itemQuantityAmount);

            // Priced at the Plu's retail price in the Plu's unit, with no discount.
            return new TicketItem(ticketItemPlu)
            {
                Quantity = new Quantity(quantityAmount, plu.Unit),
                UnitPriceBrutto = plu.RetailPrice,
                DiscountRate = 0
            };
        }

        /// <summary>
        /// Fills the fields shared by anonymous lines: an empty category label, code 0, no
        /// description or stock, an empty endpoint list, and the given Vat wrapped in VatInfoDto.
        /// The caller sets the rest.
        /// </summary>
        private TicketItemPluDto CreateAnonymousPluDto(Vat vat)
        {
            if (vat is null)
            {
                throw new ArgumentNullException(nameof(vat));
            }

            var vatInfoDto = VatInfoDto.Create(vat);

            var ticketItemPluDto = new TicketItemPluDto();

            ticketItemPluDto.ArticleCategoryLabel = string.Empty;
            ticketItemPluDto.Code = 0;
            ticketItemPluDto.Description = null;
            ticketItemPluDto.OrderEndpointNames = new System.Collections.Generic.List<string>();
            ticketItemPluDto.StockName = null;
            ticketItemPluDto.VatInfo = vatInfoDto;

            return ticketItemPluDto;
        }
    }
}
