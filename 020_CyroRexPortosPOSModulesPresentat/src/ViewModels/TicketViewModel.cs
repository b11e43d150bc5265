/*
 * Keeps one Ticket model in step with its screen. Attach hooks the model's property and collection
 * events and mirrors its items and payments into view-model collections, and every model change
 * marks the ticket dirty through OnChanged. Reset swaps in another model after a save, close,
 * reject, merge or pushed update; it rehooks, clears the dirty flag and by default makes the new
 * model the merge base. SetUnderlyingModel, Submit and SolveMergeConflicts share baseTicket,
 * remoteTicket and isSubmitting. Close, ProcessOrders and Remove work through ITicketManager and
 * IOrderManager and report progress through status events.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// Wraps one Ticket for the sale, split and close screens. Edits go to the model at once; the
    /// ticket is dirty from the first edit until it is saved or its changes are rejected. The
    /// version last saved is kept as the base a newer version from another till is merged against.
    /// </summary>
    public sealed class TicketViewModel : ViewModelBase, ITicketViewModel
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ITicketManager ticketManager;
        private readonly IOrderManager orderManager;
        private readonly ITicketItemViewModelFactory ticketItemViewModelFactory;
        private readonly ITicketViewModelFactory ticketViewModelFactory;
        private readonly ITicketMergeResolverFactory ticketMergeResolverFactory;
        private Ticket ticket;
        /// <summary>
        /// Deep clone of the version taken in by the constructor or Reset, unless CancelEdit keeps
        /// the old one. RejectChanges restores a clone of it, and the merge resolver receives it as
        /// the common base.
        /// </summary>
        private Ticket baseTicket;
        /// <summary>
        /// A version that arrived while local changes existed. It is set only by SetUnderlyingModel
        /// and cleared only when a resolver from SolveMergeConflicts reports Resolved.
        /// </summary>
        private Ticket remoteTicket;
        /// <summary>
        /// Snapshot taken by BeginEdit together with editWasDirty; CancelEdit rolls back to both,
        /// and EndEdit drops the snapshot.
        /// </summary>
        private Ticket editTicket;
        private bool editWasDirty;
        private bool isDirty;
        /// <summary>
        /// True only while Submit awaits the update service; during that time SetUnderlyingModel
        /// ignores incoming versions.
        /// </summary>
        private bool isSubmitting;
        private bool isClosing;
        private bool isRemoved;
        private bool isUpdateAvailable;
        /// <summary>
        /// Text held through GetValue and SetValue for DiscountRate. It is set to null whenever the
        /// model's DiscountRate changes and on Reset.
        /// </summary>
        private string discountRate;
        private ITicketItemViewModel selectedItem;

        public TicketViewModel(
            Ticket ticket,
            IEventAggregator eventAggregator,
            ITicketManager ticketManager,
            IOrderManager orderManager,
            ITicketItemViewModelFactory ticketItemViewModelFactory,
            ITicketViewModelFactory ticketViewModelFactory,
            ITicketMergeResolverFactory ticketMergeResolverFactory)
            : base(TicketViewModelValidator.Instance)
        {
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.ticketManager = ticketManager ?? throw new ArgumentNullException(nameof(ticketManager));
            this.orderManager = orderManager ?? throw new ArgumentNullException(nameof(orderManager));
            this.ticketItemViewModelFactory = ticketItemViewModelFactory ?? throw new ArgumentNullException(nameof(ticketItemViewModelFactory));
            this.ticketViewModelFactory = ticketViewModelFactory ?? throw new ArgumentNullException(nameof(ticketViewModelFactory));
            this.ticketMergeResolverFactory = ticketMergeResolverFactory ?? throw new ArgumentNullException(nameof(ticketMergeResolverFactory));

            // Items_CollectionChanged is hooked before Attach fills Items from the model.
            Items = new TicketItemViewModelCollection();
            Items.CollectionChanged += Items_CollectionChanged;
            Payments = new TicketPaymentViewModelCollection();
            // A null close context makes Close use the default fiscal printer. CanClose is
            // re-queried from OnReadOnlyChanged and Items_CollectionChanged.
            CloseTicketCommand = DelegateCommand.FromAsyncHandler(() => Close(null, CancellationToken.None), CanClose);
            TicketItemDialogRequest = new InteractionRequest<TicketItemConfirmation>();

            // Attach runs before baseTicket is set, and both use the same instance, so a new view
            // model starts clean with its base equal to its model.
            Attach(ticket ?? throw new ArgumentNullException(nameof(ticket)));
            baseTicket = ticket.DeepClone();
        }

        public event EventHandler IsClosedChanged;

        public event EventHandler IsRemovedChanged;

        public event EventHandler IsUpdateAvailableChanged;

        public event EventHandler ItemsChanged;

        public event EventHandler SelectedItemChanged;

        public event EventHandler<TicketCloseStatusChangedEventArgs> CloseStatusChanged;

        public event EventHandler<ResourceUpdateStatusEventArgs> UpdateStatusChanged;

        public event EventHandler<TicketOrderProcessStatusChangedEventArgs> OrderProcessStatusChanged;

        /// <summary>
        /// Raised by EditTicketItem; the ticket's item dialog answers it.
        /// </summary>
        public InteractionRequest<TicketItemConfirmation> TicketItemDialogRequest { get; }

        public DelegateCommand CloseTicketCommand { get; }

        public TicketItemViewModelCollection Items { get; }

        public TicketPaymentViewModelCollection Payments { get; }

        public string Id => ticket.Id;

        public string Name
        {
            get => ticket.Name;
            set => ticket.Name = value;
        }

        public PurchaseType PurchaseType
        {
            get => ticket.PurchaseType;
            set => ticket.PurchaseType = value;
        }

        public UserInfo Employee
        {
            get => ticket.Employee;
            set => ticket.Employee = value;
        }

        public TicketLocation? Location
        {
            get => ticket.Location;
            set => ticket.Location = value;
        }

        public DateTime OpenDate => ticket.OpenDate;

        public string DiscountRate
        {
            get => GetValue(ref discountRate, ticket, t => t.DiscountRate, nameof(DiscountRate));
            set => SetValue(ref discountRate, ticket, t => t.DiscountRate, value, nameof(DiscountRate));
        }

        public Money TotalAmountNetto => ticket.TotalAmountNetto;

        public string CurrencyLabel => ticket.CurrencyLabel;

        public Money RoundingAmount
        {
            get => ticket.RoundingAmount;
            set => ticket.RoundingAmount = value;
        }

        public bool HasPayments => ticket.Payments.Count > 0;

        public ITicketItemViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (SetValue(ref selectedItem, value))
                {
                    SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public TicketCloseInfo CloseInfo => ticket.CloseInfo;

        /// <summary>
        /// A null or empty Id marks a ticket never saved. Remove then skips the delete,
        /// ProcessOrders and SetOrdersStatus do nothing, and SetUnderlyingModel replaces it even
        /// with local changes.
        /// </summary>
        public bool IsNew => string.IsNullOrEmpty(ticket.Id);

        public bool IsDirty => isDirty;

        public bool IsEmpty => ticket.Items.Count == 0;

        public bool IsClosed => ticket.IsClosed;

        public bool IsClosing
        {
            get => isClosing;
            private set
            {
                if (SetValue(ref isClosing, value))
                {
                    OnReadOnlyChanged();
                }
            }
        }

        /// <summary>
        /// The three states are pushed to the line view models and to CloseTicketCommand by
        /// OnReadOnlyChanged, which IsClosing, IsRemoved and Reset call.
        /// </summary>
        public bool IsReadOnly => IsClosed || IsRemoved || IsClosing;

        public bool IsRemoved
        {
            get => isRemoved;
            private set
            {
                if (SetValue(ref isRemoved, value))
                {
                    OnReadOnlyChanged();
                    IsRemovedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsUpdateAvailable
        {
            get => isUpdateAvailable;
            private set
            {
                if (SetValue(ref isUpdateAvailable, value))
                {
                    // UpdateStatusChanged reports only the switch to true here; the Resolved or
                    // Cancelled outcome is raised by the resolver handler in SolveMergeConflicts.
                    if (value)
                    {
                        UpdateStatusChanged?.Invoke(this, new ResourceUpdateStatusEventArgs(ResourceUdpateStatus.UpdateAvailable));
                    }

                    IsUpdateAvailableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public Ticket GetUnderlyingModel() => ticket;

        /// <summary>
        /// Takes a version of the ticket loaded or pushed from elsewhere. Without local changes it
        /// replaces the shown one; with local changes a newer version is kept aside and offered
        /// for merging (IsUpdateAvailable), and an older or equal one is ignored.
        /// </summary>
        public void SetUnderlyingModel(Ticket ticket)
        {
            if (ticket is null)
            {
                throw new ArgumentNullException(nameof(ticket));
            }

            // Changes made to the same instance already reach this view model through the hooks
            // added by Attach.
            if (ReferenceEquals(ticket, this.ticket))
            {
                return;
            }

            // While a save is under way, the version it stores comes back through the save itself.
            if (isSubmitting)
            {
                return;
            }

            // A version that baseTicket.HasLowerVersionThan accepts is parked for merging, and any
            // other is dropped. The shown ticket and its edits stay untouched either way.
            if (isDirty && !IsNew)
            {
                if (baseTicket.HasLowerVersionThan(ticket))
                {
                    remoteTicket = ticket;
                    IsUpdateAvailable = true;
                }

                return;
            }

            // A clean or never-saved ticket takes the incoming version directly, and it also
            // becomes the new base.
            Reset(ticket);
        }

        /// <summary>
        /// A saved ticket with no edits gives false, while a new ticket gives true even when it is
        /// clean.
        /// </summary>
        public bool CanSubmit() => !IsRemoved && !IsClosed && (IsNew || IsDirty);

        public Task Submit(CancellationToken cancellationToken)
            => Submit(new TicketUpdateServiceWrapper(ticketManager), cancellationToken);

        /// <summary>
        /// Hands the edited ticket to the update service and shows what it saved. A ticket that
        /// cannot be submitted is not handed over.
        /// </summary>
        public async Task Submit(ITicketUpdateService ticketUpdateService, CancellationToken cancellationToken)
        {
            if (ticketUpdateService is null)
            {
                throw new ArgumentNullException(nameof(ticketUpdateService));
            }

            if (!CanSubmit())
            {
                return;
            }

            Ticket saved;
            // Cleared in finally, so a failed or cancelled save does not leave incoming versions
            // blocked. ConfigureAwait(true) resumes on the captured context, where Reset raises
            // its events.
            isSubmitting = true;
            try
            {
                saved = await ticketUpdateService.Update(ticket, cancellationToken).ConfigureAwait(true);
            }
            finally
            {
                isSubmitting = false;
            }

            // A null result keeps the current model and its dirty flag.
            if (saved != null)
            {
                Reset(saved);
            }
        }

        public Task ProcessOrders(CancellationToken cancellationToken) => ProcessOrders(cancellationToken, false);

        /// <summary>
        /// Sends the ticket's orders to their endpoints. Only a saved ticket has orders; with
        /// force, unsaved changes are saved first so they are sent too.
        /// </summary>
        public async Task ProcessOrders(CancellationToken cancellationToken, bool force)
        {
            // Submit can give the ticket its Id, so with force a new ticket can pass the IsNew
            // check below.
            if (force && CanSubmit())
            {
                await Submit(cancellationToken).ConfigureAwait(true);
            }

            if (IsNew || IsRemoved)
            {
                return;
            }

            // Listeners see Processing and then Processed, or ProcessError, after which the
            // exception is rethrown.
            RaiseOrderProcessStatusChanged(TicketOrderProcessStatus.Processing);
            try
            {
                var context = new ProcessOrdersContext();
                context.TicketIds.Add(ticket.Id);
                await orderManager.ProcessAsync(context, cancellationToken).ConfigureAwait(true);
            }
            catch
            {
                RaiseOrderProcessStatusChanged(TicketOrderProcessStatus.ProcessError);
                throw;
            }

            RaiseOrderProcessStatusChanged(TicketOrderProcessStatus.Processed);
        }

        public async Task SetOrdersStatus(OrderStatus orderStatus, CancellationToken cancellationToken)
        {
            if (IsNew)
            {
                return;
            }

            // All orders are fetched with an empty query and filtered here by TicketId. Orders
            // already in the target status are skipped.
            var orders = await orderManager.GetAllAsync(new mPOS.Core.Models.Queries.OrderQuery(), cancellationToken).ConfigureAwait(true);
            foreach (var order in orders.Where(o => o.TicketId == ticket.Id && o.Status != orderStatus))
            {
                await orderManager.SetOrderStatusAsync(order.Id, orderStatus, cancellationToken).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Saves and closes the ticket with its payments; without a close context the device's
        /// default fiscal printer is used. Publishes TicketClosingEvent before and TicketClosedEvent
        /// after the close.
        /// </summary>
        public async Task Close(TicketCloseContext closeContext, CancellationToken cancellationToken)
        {
            // Callers outside the command must check IsClosed and IsClosing first; CanClose guards
            // only the command path.
            if (IsClosed || IsClosing)
            {
                throw new InvalidOperationException("Ticket is closed or is being closed.");
            }

            // IsClosing makes IsReadOnly true, which locks every line and disables
            // CloseTicketCommand until the close ends.
            IsClosing = true;
            RaiseCloseStatusChanged(TicketCloseStatus.Closing);
            try
            {
                // Published inside try, so an exception from a subscriber is reported as
                // CloseError like a failed close.
                eventAggregator.GetEvent<TicketClosingEvent>().Publish(new TicketClosingEventArgs(ticket));

                var closed = closeContext is null
                    ? await ticketManager.CloseAsync(ticket, cancellationToken).ConfigureAwait(true)
                    : await ticketManager.CloseAsync(ticket, closeContext, cancellationToken).ConfigureAwait(true);

                // Cleared before Reset so that Reset's OnReadOnlyChanged works from the final
                // state.
                IsClosing = false;
                Reset(closed);
            }
            catch
            {
                IsClosing = false;
                RaiseCloseStatusChanged(TicketCloseStatus.CloseError);
                throw;
            }

            RaiseCloseStatusChanged(TicketCloseStatus.Closed);
            // By now ticket is the closed model returned by the manager, not the one that was
            // sent.
            eventAggregator.GetEvent<TicketClosedEvent>().Publish(ticket);
        }

        public async Task Remove(CancellationToken cancellationToken)
        {
            if (!IsNew)
            {
                await ticketManager.DeleteAsync(ticket.Id, cancellationToken).ConfigureAwait(true);
            }

            // If DeleteAsync throws, this line is not reached and the ticket stays unremoved. When
            // it is reached, the ticket becomes read-only and IsRemovedChanged fires.
            IsRemoved = true;
        }

        /// <summary>
        /// A new ticket that cancels this closed one: the same lines and payments with negative
        /// quantities and amounts, to be closed on the same fiscal printer by the same employee.
        /// </summary>
        public ITicketViewModel CreateStornoTicket(out TicketCloseContext closeContext)
        {
            var storno = CreateCopy();
            // Ids are cleared so the lines are saved as new ones, and quantities are negated, so 2
            // becomes -2.
            foreach (var item in storno.Items)
            {
                item.Id = null;
                item.Quantity = -item.Quantity;
            }

            // Payments are read from the original ticket, because CreateCopy emptied the copy's.
            // For example, 10.00 becomes -10.00 with the same currency label.
            var payments = ticket.Payments
                .Select(p => new TicketPayment(p.PaymentType, new MoneyInfo(-p.Amount.Amount, p.Amount.CurrencyLabel)))
                .ToList();
            payments.ForEach(storno.Payments.Add);
            storno.RoundingAmount = -ticket.RoundingAmount;

            closeContext = new TicketCloseContext { Employee = ticket.Employee };
            // Without CloseInfo the fiscal name is null.
            closeContext.Fiscal.Name = ticket.CloseInfo?.FiscalName;

            return ticketViewModelFactory.Create(storno);
        }

        /// <summary>
        /// A new open ticket with this closed ticket's lines, to be paid again.
        /// </summary>
        public ITicketViewModel CreateReOpened()
        {
            var reOpened = CreateCopy();
            // Quantities stay as they are; CreateCopy has already dropped payments and zeroed
            // rounding.
            foreach (var item in reOpened.Items)
            {
                item.Id = null;
            }

            return ticketViewModelFactory.Create(reOpened);
        }

        /// <summary>
        /// A new empty ticket for the same place, employee and purchase type, to move lines into.
        /// </summary>
        public ITicketViewModel Split()
        {
            var split = CreateCopy();
            // Lines and discount are removed, while the employee, location and purchase type
            // carried over by the deep clone stay.
            split.Items.Clear();
            split.DiscountRate = decimal.Zero;
            return ticketViewModelFactory.Create(split);
        }

        public void RejectChanges()
        {
            if (isDirty)
            {
                // Reset receives a clone, so later edits to the live model never change
                // baseTicket. A clean ticket is left as it is.
                Reset(baseTicket.DeepClone());
            }
        }

        /// <summary>
        /// A resolver of the base version, the local changes and the newer version saved
        /// elsewhere; once resolved, the merged ticket is shown and stays to be saved.
        /// </summary>
        public ITicketMergeConflictResolver SolveMergeConflicts()
        {
            if (remoteTicket is null)
            {
                throw new InvalidOperationException("No update is available.");
            }

            // Captured so the handler rebases on the version given to this resolver, even if a
            // newer one replaces remoteTicket before it resolves.
            var remote = remoteTicket;
            var resolver = ticketMergeResolverFactory.Create(baseTicket, ticket, remote);
            resolver.Resolved += (sender, e) =>
            {
                // Both outcomes clear the pending update.
                remoteTicket = null;
                IsUpdateAvailable = false;
                if (e.Result is null)
                {
                    UpdateStatusChanged?.Invoke(this, new ResourceUpdateStatusEventArgs(ResourceUdpateStatus.Cancelled));
                    return;
                }

                // Reset clears the dirty flag and rebases on the result. The base is then replaced
                // by the remote version and the ticket is marked dirty again, so the merged
                // changes count as local edits over the remote version and SetUnderlyingModel
                // keeps parking later versions.
                Reset(e.Result);
                baseTicket = remote.DeepClone();
                isDirty = true;
                RaisePropertyChanged(nameof(IsDirty));
                UpdateStatusChanged?.Invoke(this, new ResourceUpdateStatusEventArgs(ResourceUdpateStatus.Resolved));
            };

            return resolver;
        }

        public void EditTicketItem(TicketItemConfirmation confirmation, Action<TicketItemConfirmation> callback)
        {
            TicketItemDialogRequest.Raise(confirmation, callback);
        }

        public void BeginEdit()
        {
            // A BeginEdit without EndEdit or CancelEdit in between replaces the earlier snapshot.
            editTicket = ticket.DeepClone();
            editWasDirty = isDirty;
        }

        public void EndEdit()
        {
            editTicket = null;
        }

        public void CancelEdit()
        {
            if (editTicket is null)
            {
                return;
            }

            // Saved before Reset, because Reset clears isDirty. keepBase keeps the merge base
            // unchanged, so a ticket that was clean at BeginEdit is clean again after CancelEdit.
            var wasDirty = editWasDirty;
            Reset(editTicket, keepBase: true);
            editTicket = null;
            isDirty = wasDirty;
            RaisePropertyChanged(nameof(IsDirty));
        }

        private Ticket CreateCopy()
        {
            // The copy gets Version 0, the current open date, no payments and zero rounding in the
            // ticket's currency. Its lines keep their Ids, so the callers clear or drop them.
            var copy = ticket.DeepClone();
            copy.Id = null;
            copy.Version = 0;
            copy.IsClosed = false;
            copy.CloseInfo = null;
            copy.OpenDate = DateTime.Now;
            copy.Payments.Clear();
            copy.RoundingAmount = Money.Create(ticket.CurrencyLabel);
            return copy;
        }

        private bool CanClose() => !IsReadOnly && !IsEmpty;

        private void Reset(Ticket model, bool keepBase = false)
        {
            // Old Id and closed state are read before Detach so the comparisons below can detect a
            // change.
            var wasClosed = ticket?.IsClosed;
            var oldId = ticket?.Id;
            // Detach must come first, so the old model's events stop reaching this view model
            // before the new one is hooked.
            Detach();
            Attach(model);
            if (!keepBase)
            {
                baseTicket = model.DeepClone();
            }

            isDirty = false;
            discountRate = null;
            // Line view models are refreshed for the new model's closed state.
            OnReadOnlyChanged();
            RaiseAllPropertiesChanged();
            if (oldId != model.Id)
            {
                // Named, so that the cache keys a ticket first saved here under its new Id.
                RaisePropertyChanged(nameof(Id));
            }

            ItemsChanged?.Invoke(this, EventArgs.Empty);
            if (wasClosed != model.IsClosed)
            {
                IsClosedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each line is hooked for property edits, and Items gets CreateTicketItemViewModel, so
        /// every line view model starts with the current read-only state.
        /// </summary>
        private void Attach(Ticket model)
        {
            ticket = model;
            ticket.PropertyChanged += Ticket_PropertyChanged;
            ticket.Items.CollectionChanged += Model_CollectionChanged;
            ticket.Payments.CollectionChanged += Model_CollectionChanged;
            foreach (var item in ticket.Items)
            {
                item.PropertyChanged += TicketItem_PropertyChanged;
            }

            Items.Attach(ticket.Items, CreateTicketItemViewModel);
            Payments.Attach(ticket.Payments, p => new TicketPaymentViewModel(p));
            MapAllProperties(ticket);
        }

        private void Detach()
        {
            UnMapAllProperties(ticket);
            ticket.PropertyChanged -= Ticket_PropertyChanged;
            ticket.Items.CollectionChanged -= Model_CollectionChanged;
            ticket.Payments.CollectionChanged -= Model_CollectionChanged;
            foreach (var item in ticket.Items)
            {
                item.PropertyChanged -= TicketItem_PropertyChanged;
            }

            Items.Detach();
            Items.Clear();
            Payments.Detach();
            Payments.Clear();
            // Cleared so the selection does not point at a line of the detached model.
            SelectedItem = null;
        }

        private ITicketItemViewModel CreateTicketItemViewModel(TicketItem ticketItem)
        {
            var viewModel = ticketItemViewModelFactory.Create(ticketItem);
            // Set at creation, because OnReadOnlyChanged reaches only the view models already in
            // Items.
            viewModel.IsReadOnly = IsReadOnly;
            viewModel.PropertyChanged += TicketItemViewModel_PropertyChanged;
            return viewModel;
        }

        /// <summary>
        /// A line removed on screen leaves the ticket.
        /// </summary>
        private void TicketItemViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = (ITicketItemViewModel)sender;
            // The Contains check means a repeated IsRemoved notification removes and publishes
            // only once.
            if (e.PropertyName == nameof(ITicketItemViewModel.IsRemoved) && viewModel.IsRemoved && Items.Contains(viewModel))
            {
                viewModel.PropertyChanged -= TicketItemViewModel_PropertyChanged;
                if (ReferenceEquals(SelectedItem, viewModel))
                {
                    SelectedItem = null;
                }

                Items.Remove(viewModel);

                // Published after the line has left Items, carrying the line model and the current
                // ticket.
                var args = new TicketItemDeletedEventArgs(viewModel.GetUnderlyingModel(), ticket);
                eventAggregator.GetEvent<TicketItemDeletedEvent>().Publish(args);
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Lines added on screen (SaleViewModel) are hooked as the ones made from the ticket, once.
            foreach (var viewModel in e.NewItems?.OfType<ITicketItemViewModel>() ?? Enumerable.Empty<ITicketItemViewModel>())
            {
                // Removing before adding leaves one subscription, even for view models that
                // CreateTicketItemViewModel already hooked.
                viewModel.PropertyChanged -= TicketItemViewModel_PropertyChanged;
                viewModel.PropertyChanged += TicketItemViewModel_PropertyChanged;
            }

            CloseTicketCommand.RaiseCanExecuteChanged();
        }

        private void Model_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The handler serves both collections, so the sender check keeps item hooks to lines
            // only. A payment added or removed still counts as a change below.
            if (e.NewItems != null && ReferenceEquals(sender, ticket.Items))
            {
                foreach (TicketItem item in e.NewItems)
                {
                    item.PropertyChanged += TicketItem_PropertyChanged;
                }
            }

            if (e.OldItems != null && ReferenceEquals(sender, ticket.Items))
            {
                foreach (TicketItem item in e.OldItems)
                {
                    item.PropertyChanged -= TicketItem_PropertyChanged;
                }
            }

            // Any add or remove in either collection makes the ticket dirty.
            OnChanged();
            RaisePropertyChanged(nameof(IsEmpty));
            RaisePropertyChanged(nameof(HasPayments));
            ItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Ticket_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Ticket.DiscountRate))
            {
                discountRate = null;
            }

            OnChanged();
        }

        private void TicketItem_PropertyChanged(object sender, PropertyChangedEventArgs e) => OnChanged();

        private void OnChanged()
        {
            // IsDirty is raised only on the first change. TotalAmountNetto is raised on every
            // change, since any edit may alter it.
            if (!isDirty)
            {
                isDirty = true;
                RaisePropertyChanged(nameof(IsDirty));
            }

            RaisePropertyChanged(nameof(TotalAmountNetto));
        }

        private void OnReadOnlyChanged()
        {
            foreach (var item in Items)
            {
                item.IsReadOnly = IsReadOnly;
            }

            RaisePropertyChanged(nameof(IsReadOnly));
            CloseTicketCommand.RaiseCanExecuteChanged();
        }

        private void RaiseCloseStatusChanged(TicketCloseStatus status)
            => CloseStatusChanged?.Invoke(this, new TicketCloseStatusChangedEventArgs(status));

        private void RaiseOrderProcessStatusChanged(TicketOrderProcessStatus status)
            => OrderProcessStatusChanged?.Invoke(this, new TicketOrderProcessStatusChangedEventArgs(status));
    }
}
