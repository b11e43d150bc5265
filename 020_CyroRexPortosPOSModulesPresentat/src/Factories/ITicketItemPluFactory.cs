/*
 * Declares async creation of ticket lines: a line for a chosen PLU and purchase type, the
 * customer-credit consumption and increase lines, and a packaging line for a PLU id with a given
 * quantity.
 */
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories
{
    public interface ITicketItemPluFactory
    {
        Task<TicketItemPlu> CreateAsync(Plu plu, PurchaseType purchaseType, CancellationToken cancellationToken);

        Task<TicketItemPluDto> CreateCustomerCreditConsumptionAsync(CancellationToken cancellationToken);

        Task<TicketItemPluDto> CreateCustomerCreditIncreaseAsync(CancellationToken cancellationToken);

        Task<TicketItem> CreatePackagingTicketItemAsync(PluId pluId, PurchaseType purchaseType, decimal itemQuantityAmount, CancellationToken cancellationToken);
    }
}
