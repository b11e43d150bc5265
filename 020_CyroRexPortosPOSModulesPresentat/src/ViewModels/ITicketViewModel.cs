/*
 * Declares the editable ticket that the screens work with: its header values, line and payment
 * collections, state flags, an event for each state change, and the operations on the whole
 * ticket. Submit saves either through its default path or through an ITicketUpdateService that is
 * passed in. ProcessOrders has an overload with a force flag, and Close takes a
 * TicketCloseContext. CreateStornoTicket, CreateReOpened and Split each return a new ticket view
 * model; CreateStornoTicket also hands out a close context through its out parameter.
 * SetUnderlyingModel replaces the wrapped Ticket.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using Prism.Commands;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// One ticket as the screens edit it: its lines and payments, and the saving, closing,
    /// order processing and merging of it.
    /// </summary>
    public interface ITicketViewModel : INotifyPropertyChanged, IEditableObject, IViewModel<Ticket>
    {
        event EventHandler IsClosedChanged;

        event EventHandler IsRemovedChanged;

        event EventHandler IsUpdateAvailableChanged;

        event EventHandler ItemsChanged;

        event EventHandler SelectedItemChanged;

        event EventHandler<TicketCloseStatusChangedEventArgs> CloseStatusChanged;

        event EventHandler<ResourceUpdateStatusEventArgs> UpdateStatusChanged;

        event EventHandler<TicketOrderProcessStatusChangedEventArgs> OrderProcessStatusChanged;

        string Id { get; }

        string Name { get; set; }

        PurchaseType PurchaseType { get; set; }

        UserInfo Employee { get; set; }

        TicketLocation? Location { get; set; }

        DateTime OpenDate { get; }

        string DiscountRate { get; set; }

        Money TotalAmountNetto { get; }

        string CurrencyLabel { get; }

        Money RoundingAmount { get; set; }

        TicketItemViewModelCollection Items { get; }

        TicketPaymentViewModelCollection Payments { get; }

        bool HasPayments { get; }

        ITicketItemViewModel SelectedItem { get; set; }

        TicketCloseInfo CloseInfo { get; }

        bool IsNew { get; }

        bool IsDirty { get; }

        bool IsEmpty { get; }

        bool IsClosed { get; }

        bool IsClosing { get; }

        bool IsReadOnly { get; }

        bool IsRemoved { get; }

        bool IsUpdateAvailable { get; }

        DelegateCommand CloseTicketCommand { get; }

        bool CanSubmit();

        Task Submit(CancellationToken cancellationToken);

        /// <summary>
        /// Lets the caller choose how the ticket is saved; the service answers with the saved
        /// ticket, or null.
        /// </summary>
        Task Submit(ITicketUpdateService ticketUpdateService, CancellationToken cancellationToken);

        Task ProcessOrders(CancellationToken cancellationToken);

        Task ProcessOrders(CancellationToken cancellationToken, bool force);

        Task SetOrdersStatus(OrderStatus orderStatus, CancellationToken cancellationToken);

        Task Close(TicketCloseContext closeContext, CancellationToken cancellationToken);

        Task Remove(CancellationToken cancellationToken);

        ITicketViewModel CreateStornoTicket(out TicketCloseContext closeContext);

        ITicketViewModel CreateReOpened();

        ITicketViewModel Split();

        void RejectChanges();

        /// <summary>
        /// The returned resolver holds the base, local and remote versions and is IDisposable, so
        /// whoever takes it has to dispose of it.
        /// </summary>
        ITicketMergeConflictResolver SolveMergeConflicts();

        /// <summary>
        /// The outcome of the line edit comes back through the callback, not as a return value.
        /// </summary>
        void EditTicketItem(TicketItemConfirmation confirmation, Action<TicketItemConfirmation> callback);

        void SetUnderlyingModel(Ticket ticket);
    }
}
