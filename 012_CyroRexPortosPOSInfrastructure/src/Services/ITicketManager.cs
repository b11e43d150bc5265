/*
 * Reads, saves, deletes and closes tickets, and prints preliminary tickets. Single-ticket calls
 * take either an id or the ticket object, each call is asynchronous and cancellable, and the daily
 * sales query returns only closed tickets.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.mPOS.Core.Models.Queries;

    public interface ITicketManager
    {
        Task<Ticket> GetAsync(string id, CancellationToken token);

        Task<IReadOnlyList<Ticket>> GetAllAsync(TicketQuery query, CancellationToken cancellationToken);

        /// <summary>
        /// The closed tickets of the daily sales reports, sold by the users named; no names means every user.
        /// </summary>
        Task<IReadOnlyList<Ticket>> GetByDailySalesReportsAndUserNamesAsync(ICollection<DailySalesReport> dailySalesReports, ICollection<string> userNames, CancellationToken cancellationToken);

        Task<Ticket> UpdateOrCreateAsync(Ticket ticket, CancellationToken token);

        /// <summary>
        /// The batch overload takes a TicketsUpdateAction that applies to the whole array and
        /// returns an array rather than a read-only list.
        /// </summary>
        Task<Ticket[]> UpdateOrCreateAsync(Ticket[] tickets, TicketsUpdateAction action, CancellationToken token);

        Task<Ticket> DeleteAsync(string ticketId, CancellationToken token);

        /// <summary>
        /// CloseAsync has four overloads: by id or by ticket, each with or without a
        /// TicketCloseContext.
        /// </summary>
        Task<Ticket> CloseAsync(string ticketId, TicketCloseContext context, CancellationToken token);

        Task<Ticket> CloseAsync(Ticket ticket, TicketCloseContext context, CancellationToken token);

        Task<Ticket> CloseAsync(Ticket ticket, CancellationToken token);

        Task<Ticket> CloseAsync(string ticketId, CancellationToken token);

        /// <summary>
        /// Printing is addressed only by ticket id, with an optional PrintPreliminaryTicketContext
        /// in the second overload.
        /// </summary>
        Task PrintPreliminaryTicketAsync(string ticketId, CancellationToken token);

        Task PrintPreliminaryTicketAsync(string ticketId, PrintPreliminaryTicketContext context, CancellationToken token);
    }
}
