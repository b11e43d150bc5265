/*
 * Sends a batch of ticket view models to the ticket manager in one call. Each item gets a
 * completion-source context, and all contexts are submitted concurrently. Those whose result
 * carries a ticket are updated together, then each is resolved with its returned ticket or failed
 * with the shared exception, and finally all contexts are disposed.
 */
using CyroRex.Collections.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    internal sealed class BatchTicketUpdateService
    {
        private readonly ITicketManager ticketService;

        public BatchTicketUpdateService(ITicketManager ticketService)
        {
            this.ticketService = ticketService;
        }

        public async Task Update(ITicketViewModel[] items, mPOS.Core.Models.TicketsUpdateAction updateAction, CancellationToken token)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            var completionContexts = items.Select(i => new TicketSubmitCompletionSourceContext(i)).ToList();

            var resolveContexts = await Task.WhenAll(completionContexts.Select(i => i.Submit(token)).ToList());

            // Results with a null Ticket are left out of the update and are neither resolved nor
            // failed here.
            var dirtyResolveContexts = resolveContexts
                .Where(i => i.Ticket != null)
                .ToArray();

            var tickets = dirtyResolveContexts
                .Select(i => i.Ticket)
                .ToArray();

            try
            {
                // Results are matched back to contexts by index, so the manager must return
                // tickets in the same order as they were given.
                tickets = await ticketService.UpdateOrCreateAsync(tickets, updateAction, token);

                for (int i = 0; i < tickets.Length; i++)
                {
                    var dirtyContext = dirtyResolveContexts[i];
                    var ticket = tickets[i];

                    dirtyContext.Resolve(ticket);
                }
            }
            catch (Exception ex)
            {
                // Any failure, cancellation included, fails every dirty context with the same
                // exception and is not rethrown, so the method still completes and disposes the
                // contexts.
                foreach (var context in dirtyResolveContexts)
                {
                    context.Fail(ex);
                }
            }

            resolveContexts.ForEach(c => c.Dispose());
            completionContexts.ForEach(c => c.Dispose());
        }
    }
}
