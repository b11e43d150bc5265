/*
 * Creates a new conflict resolver for each base, local and remote ticket triple, all sharing the
 * one injected merge service; null tickets make the resolver constructor throw
 * ArgumentNullException.
 */
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    internal sealed class TicketMergeResolverFactory : ITicketMergeResolverFactory
    {
        private readonly ITicketMergeService ticketMergeService;

        public TicketMergeResolverFactory(ITicketMergeService ticketMergeService)
        {
            this.ticketMergeService = ticketMergeService;
        }

        public ITicketMergeConflictResolver Create(Ticket baseModel, Ticket localModel, Ticket remoteModel)
        {
            return new TicketMergeResolver(ticketMergeService, baseModel, localModel, remoteModel);
        }
    }
}
