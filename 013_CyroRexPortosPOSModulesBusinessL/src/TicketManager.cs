/*
 * Manages tickets on top of the shared data store base, with the ticket API client doing the
 * remote work. Reads, single saves and deletes pass private delegates to the base class methods;
 * batch update, close and preliminary printing call the API directly. Closing writes the returned
 * ticket into the model cache and clears both query caches. Default fiscal and order endpoint
 * names come from the signed-in device's settings, and the get-all and get-by-id API calls are
 * serialized by one async lock.
 */
using CyroRex.Data.Extensions;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.Notifications.Core;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Resources.Messages;
using Nito.AsyncEx;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Common.Extensions;
using CyroRex.Data.Querying;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using DeviceSettings = CyroRex.mPOS.Core.Models.ICashRegisterDeviceSettings;
using TicketDto = CyroRex.mPOS.Core.DTOs.TicketDto;
using CyroRex.Portos.API.Core.DTOs.Queries;
using CyroRex.mPOS.Core.DTOs;
using Microsoft.Extensions.Logging;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal sealed class TicketManager : DataStoreBase<Ticket>, ITicketManager
    {
        private readonly TicketApiClient api;
        /// <summary>
        /// Held only around the remote read calls in GetAllAsyncDelegate and GetAsyncDelegate, so
        /// at most one of them runs at a time; writes do not take it.
        /// </summary>
        private readonly AsyncLock getResourceLocker;



        public TicketManager(NotificationDataStoreOptions options, PortosClient apiClient, IAuthManager authManager, IEventAggregator eventAggregator, IResourceNotificationClient notificationClient, ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            if (apiClient is null) throw new ArgumentNullException(nameof(apiClient));

            api = apiClient.Tickets;
            getResourceLocker = new AsyncLock();
        }



        public async Task<IReadOnlyList<Ticket>> GetAllAsync(TicketQuery query, CancellationToken cancellationToken)
        {
            // The base class answers the query, calling GetAllAsyncDelegate when it needs the
            // server; only the items are returned and the total count is dropped.
            var result = await GetAllAsync(query, GetAllAsyncDelegate, cancellationToken)
                .ConfigureAwait(false);

            return result.Items;
        }

        public Task<Ticket> GetAsync(string ticketId, CancellationToken cancellationToken)
        {
            // GetAsyncDelegate yields null when the API returns no dto.
            return base.GetByIdAsync(ticketId, GetAsyncDelegate, cancellationToken);
        }

        /// <summary>
        /// The closed tickets of the given daily sales reports, sold by the given users; no user
        /// names means every user.
        /// </summary>
        public async Task<IReadOnlyList<Ticket>> GetByDailySalesReportsAndUserNamesAsync(ICollection<DailySalesReport> dailySalesReports, ICollection<string> userNames, CancellationToken cancellationToken)
        {
            if (dailySalesReports is null) throw new ArgumentNullException(nameof(dailySalesReports));

            var query = new TicketQuery();
            // Only closed tickets are fetched; the report and user filters below run in memory, so
            // every closed ticket is loaded first.
            query.Filter.IsClosed.Value = true;

            var tickets = await GetAllAsync(query, cancellationToken).ConfigureAwait(false);
            var reportIds = dailySalesReports.Select(i => i.Id).ToList();

            // A ticket without close info has a null report id and is kept only if some report id
            // is null. Example: with reports A and B and a user list holding one name, a closed
            // ticket for report A sold by that user is kept, while one for report C or another
            // user is dropped.
            return tickets
                .Where(i => reportIds.Contains(i.CloseInfo?.DailySalesReportId))
                .Where(i => userNames is null || userNames.Count == 0 || userNames.Contains(i.Employee?.UserName))
                .ToList();
        }

        public Task<Ticket> UpdateOrCreateAsync(Ticket ticket, CancellationToken cancellationToken)
        {
            return UpdateOrCreateAsync(ticket, UpdateOrCreateAsyncDelegate, cancellationToken);
        }

        public Task<Ticket> DeleteAsync(string ticketId, CancellationToken cancellationToken)
        {
            return DeleteByIdAsync(ticketId, DeleteAsyncDelegate, cancellationToken);
        }

        public async Task<Ticket[]> UpdateOrCreateAsync(Ticket[] tickets, TicketsUpdateAction action, CancellationToken cancellationToken)
        {
            // Every ticket is validated before any is sent, so one invalid ticket aborts the batch
            // with a ValidationException and nothing reaches the API.
            if (tickets is null) throw new ArgumentNullException(nameof(tickets));

            cancellationToken.ThrowIfCancellationRequested();

            for (int i = 0; i < tickets.Length; i++)
            {
                var ticket = tickets[i];
                var validationResult = ticket.Validate();

                if (validationResult.HasErrors)
                    throw CyroRex.Validation.ValidationException.Create(validationResult, ticket);
            }

            var ticketsToUpdate = tickets
                .Select(TicketDto.Create)
                .ToArray();

            // A single API call saves the whole batch with the given action.
            var updatedDto = await api.Update(ticketsToUpdate, action, cancellationToken).ConfigureAwait(false);
            var updatedResults = updatedDto
                .Select(i => i.ToModel())
                .ToArray();

            var updatedTickets = new Ticket[tickets.Length];

            // Results are matched to input tickets by position, which relies on the API returning
            // them in the order they were sent.
            for (int i = 0; i < tickets.Length; i++)
            {
                var updatedTicket = updatedResults[i];
                var origTicket = tickets[i];

                // The clone is what the event and caller receive, while the instance from the API
                // goes to SetModel, so edits to the returned ticket do not touch that instance.
                var oldTicket = updatedTicket.DeepClone();
                // Judged on the caller's ticket, before the server assigned anything, to choose
                // between Added and Modified.
                var isNew = origTicket.IsNew();

                SetModel(updatedTicket);

                if (isNew)
                {
                    RaiseChanged(DataStoreChangeAction.Added, oldTicket);
                }
                else
                {
                    RaiseChanged(DataStoreChangeAction.Modified, oldTicket);
                }

                updatedTickets[i] = oldTicket;
            }

            return updatedTickets;
        }

        public Task<Ticket> CloseAsync(string ticketId, CancellationToken cancellationToken)
        {
            // Both convenience overloads build a close context naming the device's default fiscal;
            // GetDefaultFiscalName throws InvalidOperationException when that setting is empty,
            // before any API call.
            cancellationToken.ThrowIfCancellationRequested();

            var fiscalName = GetDefaultFiscalName();
            var context = new TicketCloseContext
            {
                Fiscal =
                {
                    Name = fiscalName
                }
            };

            return CloseAsync(ticketId, context, cancellationToken);
        }

        public Task<Ticket> CloseAsync(Ticket ticket, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var fiscalName = GetDefaultFiscalName();
            var context = new TicketCloseContext
            {
                Fiscal =
                {
                    Name = fiscalName
                }
            };

            return CloseAsync(ticket, context, cancellationToken);
        }

        public async Task<Ticket> CloseAsync(string ticketId, TicketCloseContext context, CancellationToken cancellationToken)
        {
            if (context is null) throw new ArgumentNullException(nameof(context));

            cancellationToken.ThrowIfCancellationRequested();

            // The server performs the close and returns the closed ticket.
            var dto = await api.Close(ticketId, context, cancellationToken);
            var result = dto.ToModel();

            // cache result
            Caching.Model.Set(result);
            // clear query cache since result will be different
            Caching.QueryResult.Clear();
            Caching.QueryCountResult.Clear();

            // A clone is returned so the caller cannot alter the instance just cached.
            return result.DeepClone();
        }

        public async Task<Ticket> CloseAsync(Ticket ticket, TicketCloseContext context, CancellationToken cancellationToken)
        {
            if (ticket is null) throw new ArgumentNullException(nameof(ticket));

            // The ticket is saved first so a new one gets its server id, then closed by that id;
            // if the save throws, nothing is closed.
            var updatedTicket = await UpdateOrCreateAsync(ticket, cancellationToken).ConfigureAwait(false);

            return await CloseAsync(updatedTicket.Id, context, cancellationToken).ConfigureAwait(false);
        }

        public Task PrintPreliminaryTicketAsync(string ticketId, CancellationToken cancellationToken)
        {
            // Throws InvalidOperationException when the device has no default order endpoint,
            // before validation or any API call.
            var endpointName = GetDefaultOrderEndpointName();

            return PrintPreliminaryTicket(ticketId, endpointName, cancellationToken);
        }

        public Task PrintPreliminaryTicket(string ticketId, string orderEndpointName, CancellationToken cancellationToken)
        {
            // Null, empty or whitespace-only values are rejected before a context is built.
            if (string.IsNullOrWhiteSpace(ticketId))
                throw new ArgumentException($"Invalid ticket id.", nameof(ticketId));

            if (string.IsNullOrWhiteSpace(orderEndpointName))
                throw new ArgumentException($"Invalid order endpoint name.", nameof(orderEndpointName));

            var context = new PrintPreliminaryTicketContext
            {
                OrderEndpointName = orderEndpointName
            };

            return PrintPreliminaryTicketAsync(ticketId, context, cancellationToken);
        }

        public Task PrintPreliminaryTicketAsync(string ticketId, PrintPreliminaryTicketContext context, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Printing goes straight to the API; no cache is read or changed.
            return api.PrintPreliminaryTicket(ticketId, context, cancellationToken);
        }

        private string GetDefaultFiscalName()
        {
            var settings = GetDeviceSettings();
            var result = settings.DefaultFiscalName;

            // Null and empty both count as not set and raise the localized message.
            if (result.IsNullOrEmpty())
                throw new InvalidOperationException(GeneralMessages.DefaultFiscalNotSet);

            return result;
        }

        private string GetDefaultOrderEndpointName()
        {
            var settings = GetDeviceSettings();
            var result = settings.DefaultOrderEndpointName;

            if (result.IsNullOrEmpty())
                throw new InvalidOperationException(GeneralMessages.PreliminaryTicketPrinterIsNotSet);

            return result;
        }

        private DeviceSettings GetDeviceSettings()
        {
            // Settings are read from the signed-in identity's device on each call.
            var device = IdentityExtensions.GetDevice(authManager.User.Identity);
            var settings = device.Settings;

            return settings;
        }



        private async Task<QueryResult<Ticket>> GetAllAsyncDelegate(TicketQuery query, CancellationToken cancellationToken)
        {
            using (await getResourceLocker.LockAsync(cancellationToken))
            {
                var queryResultDto = await api.GetAll(query, cancellationToken).ConfigureAwait(false);

                // Converts the dto page to a query result of models tied to the original query.
                return queryResultDto.ToQueryResult(query, i => i.ToModel());
            }
        }

        private async Task<Ticket> GetAsyncDelegate(string id, CancellationToken cancellationToken)
        {
            using (await getResourceLocker.LockAsync(cancellationToken))
            {
                var dto = await api.Get(id, cancellationToken).ConfigureAwait(false);

                return dto?.ToModel();
            }
        }

        private async Task<Ticket> UpdateOrCreateAsyncDelegate(Ticket model, CancellationToken cancellationToken)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));

            // A null id means the ticket has never been saved, so create is called; otherwise
            // update by that id.
            var id = model.GetId();
            var dto = TicketDto.Create(model);

            // Typed delegates select the Create and Update overloads with these signatures.
            var doCreateFn = new Func<TicketDto, CancellationToken, Task<TicketDto>>(api.Create);
            var doUpdateFn = new Func<string, TicketDto, CancellationToken, Task<TicketDto>>(api.Update);

            var resultDto = await (id is null
                ? doCreateFn(dto, cancellationToken)
                : doUpdateFn(id, dto, cancellationToken)
            ).ConfigureAwait(false);

            return resultDto.ToModel();
        }

        private async Task<Ticket> DeleteAsyncDelegate(string key, CancellationToken cancellationToken)
        {
            var dto = await api.Delete(key, cancellationToken).ConfigureAwait(false);

            // A null dto from the API becomes a null ticket.
            return dto?.ToModel();
        }
    }
}
