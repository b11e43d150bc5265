/*
 * Runs the dialog that picks the destination ticket for a split. Starting an interaction resets
 * the selection and the list, then launches an async load of open tickets without the source
 * ticket, newest open date first. Ok copies the selected ticket into the confirmation and is
 * enabled only while a ticket is selected. Finishing the interaction clears the selection and the
 * list again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models.Confirmations;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    /// <summary>
    /// Picks the open ticket a split moves lines into: every open ticket but the source one.
    /// </summary>
    internal class SelectTicketDialogViewModel : AsyncConfirmationDialogViewModelBase<SelectDestinationTicketConfirmation>
    {
        private readonly ITicketManager ticketManager;
        /// <summary>
        /// Starts as an empty list rather than null, so bindings always have a list to show.
        /// </summary>
        private IReadOnlyList<Ticket> tickets = Array.Empty<Ticket>();
        private Ticket selectedTicket;

        public SelectTicketDialogViewModel(ITicketManager ticketManager)
        {
            this.ticketManager = ticketManager ?? throw new ArgumentNullException(nameof(ticketManager));
        }

        public IReadOnlyList<Ticket> Tickets
        {
            get => tickets;
            private set => SetValue(ref tickets, value);
        }

        public Ticket SelectedTicket
        {
            get => selectedTicket;
            set
            {
                // Re-evaluating Ok on each change keeps the button disabled whenever nothing is
                // selected.
                if (SetValue(ref selectedTicket, value))
                {
                    OkCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Completes once the tickets are loaded; a failure shows as ErrorMessage.
        /// </summary>
        public Task Loading { get; private set; } = Task.CompletedTask;

        protected override void OnStartInteraction(SelectDestinationTicketConfirmation confirmation)
        {
            ClearErrorMessage();
            SelectedTicket = null;
            Tickets = Array.Empty<Ticket>();
            // The load is not awaited here; Loading exposes it so callers can wait for the list.
            // With a null source id, only tickets whose own id is null are left out.
            Loading = LoadTickets(confirmation.SourceTicket?.Id, CancellationToken.None);
        }

        protected override void OnFinishInteraction(SelectDestinationTicketConfirmation confirmation)
        {
            SelectedTicket = null;
            Tickets = Array.Empty<Ticket>();
        }

        protected override void Ok()
        {
            Confirmation.DestinationTicket = SelectedTicket;
            FinishInteraction(true);
        }

        protected override bool CanOk() => SelectedTicket != null;

        private async Task LoadTickets(string sourceTicketId, CancellationToken cancellationToken)
        {
            var query = new TicketQuery();
            query.Filter.IsClosed.Value = false;
            try
            {
                var openedTickets = await ticketManager.GetAllAsync(query, cancellationToken).ConfigureAwait(true);
                // Example: open tickets A, B and C opened at 9, 10 and 11, with A as the source,
                // give the list [C, B].
                Tickets = openedTickets.Where(t => t.Id != sourceTicketId).OrderByDescending(t => t.OpenDate).ToList();
            }
            catch (Exception ex)
            {
                // On failure the list keeps its empty value, so no ticket can be selected and Ok
                // stays disabled while the error is shown.
                ErrorMessage = ex.Message;
            }
        }
    }
}
