/*
 * Builds a new, unsaved ticket in memory for the signed-in user. ComposeLocalTicketAsync reads the
 * current identity's device and employee, awaits the domestic currency from the currency manager,
 * and fills a Ticket with those values, the given name and purchase type, and the local clock time
 * as its open date.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Factories
{
    internal sealed class TicketFactory : ITicketFactory
    {
        private readonly IAuthManager authManager;
        private readonly ICurrencyManager currencyManager;

        public TicketFactory(IAuthManager authManager, ICurrencyManager currencyManager)
        {
            // Both dependencies are required, so a missing registration fails here rather than on
            // the first ticket.
            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
            this.currencyManager = currencyManager ?? throw new ArgumentNullException(nameof(currencyManager));
        }

        public async Task<Ticket> ComposeLocalTicketAsync(string ticketName, PurchaseType purchaseType, CancellationToken cancellationToken)
        {
            // One identity supplies both the originating device and the employee snapshot.
            var identity = authManager.User.Identity;
            var device = identity.GetDevice();
            // Only the label of this domestic currency is copied onto the ticket.
            var vatScheme = await currencyManager.GetDomesticAsync(cancellationToken).ConfigureAwait(false);
            var employee = UserInfo.Create(identity);

            var result = new Ticket
            {
                CurrencyLabel = vatScheme.Label,
                OriginDeviceName = device.Name,
                Employee = employee,
                Name = ticketName,
                PurchaseType = purchaseType,
                OpenDate = DateTime.Now,
            };

            return result;
        }
    }
}
