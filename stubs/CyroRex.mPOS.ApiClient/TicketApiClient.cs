// Stand-in for the Portos API client's ticket calls, answered by the in-memory server.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.API.Core.DTOs.Queries;

namespace CyroRex.mPOS.ApiClient
{
    public class TicketApiClient
    {
        private readonly ResourceEndpoint<TicketDto, Ticket> endpoint;

        internal TicketApiClient(PortosApi api) => endpoint = new ResourceEndpoint<TicketDto, Ticket>(api, "tickets");

        private PortosApi Api => endpoint.Api;

        public Task<QueryResultDto<TicketDto>> GetAll(TicketQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        public Task<TicketDto> Get(string id, CancellationToken cancellationToken) => endpoint.Get(id, cancellationToken);

        /// <summary>Stores a new open ticket under a new Id, version 1.</summary>
        public Task<TicketDto> Create(TicketDto ticket, CancellationToken cancellationToken)
        {
            return Api.Send("POST", "tickets", ticket, s => s.SaveTickets<TicketDto>(Api.AccessToken, new[] { new KeyValuePair<string, object>(null, ticket) })[0], cancellationToken);
        }

        /// <summary>Stores an open ticket the server has under the Id, raising its version; a closed ticket is refused.</summary>
        public Task<TicketDto> Update(string id, TicketDto ticket, CancellationToken cancellationToken)
        {
            return Api.Send("PUT", endpoint.Path(id), ticket, s => s.SaveTickets<TicketDto>(Api.AccessToken, new[] { new KeyValuePair<string, object>(id, ticket) })[0], cancellationToken);
        }

        /// <summary>Stores the tickets at once, all or none (those without an Id as new ones); the results stand in the order given.</summary>
        public Task<TicketDto[]> Update(TicketDto[] tickets, TicketsUpdateAction action, CancellationToken cancellationToken)
        {
            var items = tickets.Select(t => new KeyValuePair<string, object>(t.Id, t)).ToArray();
            return Api.Send("PUT", "tickets?action=" + action, tickets, s => s.SaveTickets<TicketDto>(Api.AccessToken, items), cancellationToken);
        }

        /// <summary>Removes an open ticket and gives it back; null when there is none. A closed ticket is refused.</summary>
        public Task<TicketDto> Delete(string id, CancellationToken cancellationToken)
        {
            return Api.Send("DELETE", endpoint.Path(id), null, s => s.RemoveTicket<TicketDto>(Api.AccessToken, id), cancellationToken);
        }

        /// <summary>Closes the ticket on the context's fiscal printer into its open daily sales report; the receipt is sent to the printer.</summary>
        public Task<TicketDto> Close(string ticketId, TicketCloseContext context, CancellationToken cancellationToken)
        {
            return Api.Send("POST", endpoint.Path(ticketId) + "/close", context, s => s.CloseTicket<TicketDto>(Api.AccessToken, ticketId, context), cancellationToken);
        }

        public Task PrintPreliminaryTicket(string ticketId, PrintPreliminaryTicketContext context, CancellationToken cancellationToken)
        {
            return Api.Send("POST", endpoint.Path(ticketId) + "/print", context, s => s.PrintPreliminaryTicket(Api.AccessToken, ticketId, context), cancellationToken);
        }
    }
}
