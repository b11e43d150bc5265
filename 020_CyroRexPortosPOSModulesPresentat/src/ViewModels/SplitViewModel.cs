/*
 * Runs a two-pane screen where sale items are moved between a left and a right ticket and both are
 * then saved together. NavigateTo loads the left ticket by id and, when coming back from the
 * close-ticket view, also reloads the right ticket it remembered. When exactly one way to fill the
 * empty side is allowed, it runs that one: splitting the other ticket or picking an existing
 * ticket in a dialog. Before leaving, ConfirmAsyncNavigationRequest saves or discards dirty
 * changes, and NavigateFrom clears both sides, stores their ids and removes an empty right ticket.
 * If a shown ticket is closed, updated or removed elsewhere, the user is notified, changes are
 * rejected and the tickets list opens.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Common.Extensions;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Constants;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Extensions;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models.Confirmations;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using CyroRex.Portos.POS.Resources.Messages;
using CyroRex.Reflection.Extensions;
using CyroRex.Threading.Tasks.Extensions;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// A shared creation policy means one instance is reused for every visit, so lastLeftTicketId,
    /// lastRightTicketId and autoSubmit carry over from one navigation to the next.
    /// </summary>
    [ExportViewModel(Names.SplitViewModel)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class SplitViewModel : ViewModelBase, IAsyncNavigationAware, IConfirmAsyncNavigationRequest
    {
        /// <summary>
        /// Built in the constructor over the ticket manager; Submit uses it to send both tickets in
        /// one update tagged as a split.
        /// </summary>
        private readonly BatchTicketUpdateService batchTicketUpdateService;
        private readonly ITicketViewModelCache ticketViewModelCache;
        private readonly IEventAggregator eventAggregator;
        private readonly IAuthManager authManager;
        private readonly IPaymentTypeManager paymentTypeManager;
        private readonly IMenuManager menuManager;
        private readonly ITicketManager ticketService;
        private readonly ILogger logger;
        /// <summary>
        /// Taken from the navigation context in NavigateTo; every method that navigates reads this
        /// field, so it is null until the first NavigateTo.
        /// </summary>
        private IRegionNavigationService navigationService;
        private ITicketViewModel leftTicket;
        private ITicketViewModel rightTicket;
        /// <summary>
        /// Set in NavigateFrom and compared in LoadTickets to tell whether the view is being
        /// reopened for the same left ticket.
        /// </summary>
        private string lastLeftTicketId;
        private string lastRightTicketId;
        /// <summary>
        /// Reset to false in NavigateTo and set to true only just before navigating to the
        /// close-ticket view. When true, dirty changes are submitted without a prompt and the right
        /// ticket id is remembered on leave.
        /// </summary>
        private bool autoSubmit;

        public SplitViewModel(
            ILoggerFactory loggerFactory,
            IEventAggregator eventAggregator,
            IAuthManager authManager,
            ITicketManager ticketService,
            IPaymentTypeManager paymentTypeManager,
            ITicketViewModelCache ticketViewModelCache,
            IMenuManager menuManager)
        {
            logger = loggerFactory.CreateLogger<SplitViewModel>();
            this.authManager = authManager;
            this.eventAggregator = eventAggregator;
            this.ticketService = ticketService;
            this.ticketViewModelCache = ticketViewModelCache;
            this.paymentTypeManager = paymentTypeManager;
            this.menuManager = menuManager;

            batchTicketUpdateService = new BatchTicketUpdateService(this.ticketService);
            // Each command pairs with a Can method. Prism's DelegateCommand does not requery by
            // itself, so the ticket, selection and user change handlers below call
            // RaiseCanExecuteChanged.
            SelectMissingTicketCommand = new DelegateCommand(SelectMissingTicket, CanSelectMissingTicket);
            CreateMissingTicketCommand = new DelegateCommand(CreateMissingTicket, CanCreateMissingTicket);
            MoveTicketItemCommand = new DelegateCommand<ITicketViewModel>(MoveTicketItem, CanMoveTicketItem);
            // FromAsyncHandler lets the command run the async GoToCloseTicket, which submits
            // before navigating.
            GoToCloseTicketCommand = DelegateCommand<ITicketViewModel>.FromAsyncHandler(GoToCloseTicket, CanGoToCloseTicket);
            GoBackCommand = new DelegateCommand(GoBack, CanGoBack);

            // The view listens to these requests to show the move-item dialog and the
            // ticket-picker dialog.
            MoveTicketItemDialogRequest = new InteractionRequest<MoveTicketItemConfirmation>();
            SelectTicketDialogRequest = new InteractionRequest<SelectDestinationTicketConfirmation>();


            // keepSubscriberReferenceAlive makes the aggregator hold a strong reference, so the
            // subscription stays in place for the life of this shared instance.
            this.eventAggregator.GetEvent<PreviewApplicationClosingEvent>().Subscribe(OnApplicationClosing, keepSubscriberReferenceAlive: true);
        }

        public DelegateCommand SelectMissingTicketCommand { get; }

        public DelegateCommand CreateMissingTicketCommand { get; }

        public DelegateCommand<ITicketViewModel> MoveTicketItemCommand { get; }

        public DelegateCommand<ITicketViewModel> GoToCloseTicketCommand { get; }

        public DelegateCommand GoBackCommand { get; private set; }

        public InteractionRequest<MoveTicketItemConfirmation> MoveTicketItemDialogRequest { get; }

        public InteractionRequest<SelectDestinationTicketConfirmation> SelectTicketDialogRequest { get; }

        public ITicketViewModel LeftTicket
        {
            get => leftTicket;
            // Only a different reference is stored. OnLeftTicketChanged then moves the event
            // handlers from the old ticket to the new one and refreshes the commands.
            private set
            {
                var oldValue = leftTicket;

                if (oldValue != value)
                {
                    leftTicket = value;
                    RaisePropertyChanged(nameof(LeftTicket));

                    OnLeftTicketChanged(oldValue, value);
                }
            }
        }

        public ITicketViewModel RightTicket
        {
            get => rightTicket;
            // Same pattern as LeftTicket. OnRightTicketChanged does not refresh GoBackCommand,
            // because only the left ticket decides whether going back is possible.
            private set
            {
                var oldValue = rightTicket;

                if (oldValue != value)
                {
                    rightTicket = value;

                    RaisePropertyChanged(nameof(RightTicket));

                    OnRightTicketChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Left is checked first, so when neither side is set the result is Left. It is null only
        /// when both sides hold a ticket; for example, left set and right null gives Right.
        /// </summary>
        private SplitSide? MissingSide
        {
            get
            {
                if (LeftTicket is null)
                {
                    return SplitSide.Left;
                }
                else if (RightTicket is null)
                {
                    return SplitSide.Right;
                }

                return default;
            }
        }

        /// <summary>
        /// Computed from MissingSide, so OnTicketChanged raises its change notice whenever either
        /// side is replaced.
        /// </summary>
        public bool HasBothTickets => MissingSide.HasValue is false;

        /// <summary>
        /// GetTicket and SetTicket map a side to its property. A value outside Left and Right
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private ITicketViewModel GetTicket(SplitSide side)
        {
            switch (side)
            {
                case SplitSide.Left: return LeftTicket;
                case SplitSide.Right: return RightTicket;
                default: throw new ArgumentOutOfRangeException(nameof(side), "Unknown SplitViewSide value.");
            }
        }

        private bool HasTicket(SplitSide side) => GetTicket(side) is not null;

        private void SetTicket(SplitSide side, ITicketViewModel ticket)
        {
            switch (side)
            {
                case SplitSide.Left:
                    LeftTicket = ticket;
                    break;
                case SplitSide.Right:
                    RightTicket = ticket;
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(side), "Unknown SplitViewSide value.");
            }
        }

        /// <summary>
        /// Submits both tickets first. If that fails, a toast is shown and the method returns
        /// without navigating. Otherwise it opens the close-ticket view for the given ticket and
        /// passes a route back to the split view for the other ticket.
        /// </summary>
        private async Task GoToCloseTicket(ITicketViewModel ticketViewModel)
        {
            if (ticketViewModel is null)
            {
                throw new ArgumentNullException(nameof(ticketViewModel));
            }

            var leftViewModel = LeftTicket;
            var rightViewModel = RightTicket;

            var parameters = new NavigationParameters();
            // Matched by reference: if the argument is the left view model the other side is the
            // right, and in every other case the left is used.
            var navigateToTicket = ReferenceEquals(leftViewModel, ticketViewModel) ? rightViewModel : leftViewModel;
            string? navigateTo = null;

            try
            {
                await Submit().ConfigureAwait(continueOnCapturedContext: true);
            }
            catch (Exception ex)
            {
                HandleSubmitError(ex);

                return;
            }
            

            // The return route is built only for a non-empty other ticket. Its id is serialized as
            // a query and appended to the split view name, so after closing, the split screen can
            // reopen with that ticket on the left.
            if (navigateToTicket is not null && navigateToTicket.IsEmpty is false)
            {
                var navigateToParameters = new NavigationParameters
                {
                    { Parameters.TicketId, navigateToTicket.Id }
                };

                var serializedNavigateToParameters = navigateToParameters.ToString();

                navigateTo = string.Concat(Names.SplitView, serializedNavigateToParameters);
            }

            parameters.Add(Parameters.TicketId, ticketViewModel.Id);
            parameters.Add(Parameters.NavigateTo, navigateTo);

            // Set before RequestNavigate so the confirm step that follows submits without asking
            // and NavigateFrom remembers the right ticket id.
            autoSubmit = true;

            navigationService.RequestNavigate(Names.CloseTicketView, parameters);
        }

        private bool CanGoToCloseTicket(ITicketViewModel ticket)
        {
            // Requires a ticket that has items and is still open, and a user in the CloseTicket
            // role. Ticket_PropertyChanged refreshes this check when IsEmpty or IsClosed changes.
            return ticket is not null
                && ticket.IsEmpty is false
                && ticket.IsClosed is false
                && authManager.User.IsInRole(Roles.CloseTicket);
        }

        private void MoveTicketItem(ITicketViewModel sourceTicket)
        {
            if (sourceTicket is null)
            {
                throw new ArgumentNullException(nameof(sourceTicket));
            }

            var leftTicketViewModel = LeftTicket;
            var rightTicketViewModel = RightTicket;

            // The destination is the opposite side, found by reference the same way as in
            // GoToCloseTicket.
            var destinationTicketViewModel = ReferenceEquals(leftTicketViewModel, sourceTicket)
                ? rightTicketViewModel : leftTicketViewModel;

            var confirmation = new MoveTicketItemConfirmation
            {
                Title = "Presunutie položky",
                DestinationTicket = destinationTicketViewModel,
                SourceTicket = sourceTicket,
                TicketItem = sourceTicket.SelectedItem
            };

            // No callback is passed, so this view model takes no further step after the dialog
            // closes. Whatever handles the request must move the item using the source,
            // destination and item in the confirmation.
            MoveTicketItemDialogRequest.Raise(confirmation);
        }

        private bool CanMoveTicketItem(ITicketViewModel sourceTicket)
        {
            var selectedItem = sourceTicket?.SelectedItem;
            var user = authManager.User;

            // Moving needs a selected item, tickets on both sides and the transfer role. The null
            // checks come first so destinationTicket below is never null.
            if (sourceTicket is null
                || selectedItem is null
                || LeftTicket is null
                || RightTicket is null
                || user.IsInRole(Roles.TransferTicketItemBetweenTickets) is false)
            {
                return false;
            }

            // An item with zero quantity has nothing left to move.
            if (selectedItem.GetUnderlyingModel().HasZeroQuantity())
            {
                return false;
            }

            
            var isLeftTicket = ReferenceEquals(sourceTicket, LeftTicket);
            var destinationTicket = isLeftTicket ? RightTicket : LeftTicket;
            // A destination with no id is a split ticket not yet saved, so the user also needs
            // CreateTicket; an existing destination needs UpdateTicket.
            var transferRole = destinationTicket.Id is not null ? Roles.UpdateTicket : Roles.CreateTicket;

            if (user.IsInRole(transferRole) is false)
            {
                return false;
            }

            return true;
        }

        private void GoBack()
        {
            // Returns to the sale view for the left ticket. If the id equals its default value, no
            // navigation is made.
            var ticketId = LeftTicket?.Id;

            if (ticketId.EqualsDefaultValue() is false)
            {
                var parameters = new NavigationParameters();

                parameters.Add(Parameters.TicketId, ticketId);
                navigationService.RequestNavigate(Names.SaleView, parameters);
            }
        }

        private bool CanGoBack() => LeftTicket is not null;

        /// <summary>
        /// Used as the fallback after split errors and after a ticket changes on another device.
        /// </summary>
        private void GoToTickets() => navigationService.RequestNavigate(Names.TicketsView);

        /// <summary>
        /// CreateMissingTicket and SelectMissingTicket act on the side MissingSide reports and do
        /// nothing when both sides are already filled.
        /// </summary>
        private void CreateMissingTicket()
        {
            var side = MissingSide;

            if (side.HasValue)
            {
                CreateTicket(side.Value);
            }
        }

        private bool CanCreateMissingTicket()
        {
            var side = MissingSide;

            return side.HasValue && CanCreateTicket(side.Value);
        }

        private void SelectMissingTicket()
        {
            var side = MissingSide;

            if (side.HasValue)
            {
                SelectTicket(side.Value);
            }
        }

        private bool CanSelectMissingTicket()
        {
            var side = MissingSide;

            return side.HasValue && CanSelectTicket(side.Value);
        }

        /// <summary>
        /// Fills the empty side with a new ticket produced by Split on the opposite side. It relies
        /// on CanCreateTicket having confirmed that the source side is set.
        /// </summary>
        private void CreateTicket(SplitSide destinationSide)
        {
            var sourceSide = destinationSide.Opposite();
            var sourceTickeViewModel = GetTicket(sourceSide);
            var destinationTicketViewModel = sourceTickeViewModel.Split();

            SetTicket(destinationSide, destinationTicketViewModel);
        }

        private bool CanCreateTicket(SplitSide destinationSide)
        {
            // Allowed only while the destination is empty, the opposite side holds a ticket, and
            // the user may create tickets.
            return HasTicket(destinationSide) is false
                && HasTicket(destinationSide.Opposite())
                && authManager.User.IsInRole(Roles.CreateTicket);
        }

        private void SelectTicket(SplitSide destinationSide)
        {
            var sourceSide = destinationSide.Opposite();
            var sourceTickeViewModel = GetTicket(sourceSide);
            // The picker gets the underlying model of the source ticket.
            var sourceTicket = sourceTickeViewModel?.GetUnderlyingModel();

            var dialogContext = new SelectDestinationTicketConfirmation()
            {
                Title = "Vyberte účet",
                SourceTicket = sourceTicket
            };

            // The callback carries the destination side so the chosen ticket lands on the side
            // that was empty when the dialog opened.
            SelectTicketDialogRequest.Raise(dialogContext, confirmation =>
            {
                OnSelectTicketConfirmed(destinationSide, confirmation);
            });
        }

        private void OnSelectTicketConfirmed(SplitSide destinationSide, SelectDestinationTicketConfirmation confirmation)
        {
            bool confirmed = confirmation.Confirmed;

            if (confirmed)
            {
                // The view model comes from the cache keyed by ticket id, so a ticket already
                // loaded elsewhere reuses its existing view model.
                var destinationTicket = confirmation.DestinationTicket;
                var ticketId = destinationTicket.Id;
                var destinationTicketViewModel = ticketViewModelCache.GetOrCreate(ticketId, destinationTicket);

                SetTicket(destinationSide, destinationTicketViewModel);
            }
        }

        private bool CanSelectTicket(SplitSide destinationSide)
        {
            // Same as CanCreateTicket, except that joining an existing ticket needs the
            // UpdateTicket role.
            return HasTicket(destinationSide) is false && HasTicket(destinationSide.Opposite())
                && authManager.User.IsInRole(Roles.UpdateTicket);
        }

        private async Task<ITicketViewModel> LoadTicket(string ticketId, CancellationToken cancellationToken)
        {
            // The fetch runs through Task.Run. Resuming on the captured context means the cache
            // and the properties set by callers are touched back on the calling context.
            var ticket = await Task.Run(() => ticketService.GetAsync(ticketId, cancellationToken))
                .ConfigureAwait(continueOnCapturedContext: true);

            return ticketViewModelCache.GetOrCreate(ticketId, ticket);
        }

        private async Task<ITicketViewModel?> TryLoadSplittableTicket(string ticketId, CancellationToken cancellationToken)
        {
            var ticket = await LoadTicket(ticketId, cancellationToken).ConfigureAwait(continueOnCapturedContext: true);
            // A closed ticket cannot be split, so null is returned for it. An open ticket is
            // submitted first, so pending changes are saved before items start moving.
            var isSplittable = ticket.IsClosed is false;

            if (isSplittable)
            {
                await ticket.Submit(cancellationToken).ConfigureAwait(continueOnCapturedContext: true);
            }

            return isSplittable ? ticket : null;
        }

        private async Task<ITicketViewModel> LoadSplittableTicket(string ticketId, CancellationToken cancellationToken)
        {
            var ticket = await TryLoadSplittableTicket(ticketId, cancellationToken).ConfigureAwait(continueOnCapturedContext: true);

            if (ticket is null)
            {
                // This exception ends LoadTickets. NavigateTo's OnError hook then shows the split
                // failure and sends the user to the tickets list.
                throw new ArgumentException(GeneralMessages.TicketIsClosed, nameof(ticketId));
            }

            return ticket;
        }

        /// <summary>
        /// Example: leaving for the close-ticket view with left A and right B stores A and B.
        /// Returning with id A reloads B on the right. Returning with any other id loads only the
        /// left ticket.
        /// </summary>
        private async Task LoadTickets(string leftTicketId, CancellationToken cancellationToken)
        {
            var loadedLeftTicket = await LoadSplittableTicket(leftTicketId, cancellationToken).ConfigureAwait(continueOnCapturedContext: true);

            var leftTicketIdMatch = leftTicketId == lastLeftTicketId;
            var rightTicketIdIsNotNull = lastRightTicketId is not null;
            var isNavigationBackFromSplitView = leftTicketIdMatch && rightTicketIdIsNotNull;

            // The left side is set before the right is tried, so a problem with the right ticket
            // never loses the left.
            LeftTicket = loadedLeftTicket;

            if (isNavigationBackFromSplitView)
            {
                // A failure to reload the right ticket is swallowed, and a closed one yields null.
                // Either way the right side stays empty, so NavigateTo's automatic create or
                // select can fill it.
                try
                {
                    RightTicket = await TryLoadSplittableTicket(lastRightTicketId, cancellationToken).ConfigureAwait(continueOnCapturedContext: true);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Null entries and tickets with items are skipped. The removals run together and the
        /// returned task completes when all are done; with none queued it completes at once.
        /// </summary>
        private Task RemoveEmptyTickets(params ITicketViewModel[] tickets)
        {
            var tasks = new List<Task>();
            var cancellationToken = CancellationToken.None;

            foreach (var ticket in tickets)
            {
                if (ticket is not null && ticket.IsEmpty)
                {
                    var task = ticket.Remove(cancellationToken);

                    tasks.Add(task);
                }
            }

            return Task.WhenAll(tasks);
        }

        private void RejectChanges()
        {
            LeftTicket?.RejectChanges();
            RightTicket?.RejectChanges();
        }

        private async Task Submit()
        {
            var leftTicketViewModel = LeftTicket;
            var rightTicketViewModel = RightTicket;
            var cancellationToken = CancellationToken.None;
            // A missing side counts as not dirty.
            var leftTicketIsDirty = leftTicketViewModel?.IsDirty ?? false;
            var rightTicketIsDirty = rightTicketViewModel?.IsDirty ?? false;

            // The batch update runs only when both sides are dirty; if just one side is dirty,
            // nothing is sent.
            if (leftTicketIsDirty && rightTicketIsDirty)
            {
                var viewModels = new[] { leftTicketViewModel, rightTicketViewModel };

                await batchTicketUpdateService
                    .Update(viewModels, TicketsUpdateAction.Split, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: true);
            }
        }

        #region IAsyncNavigationAware

        /// <summary>
        /// Always true, so Prism reuses this single instance instead of creating a new view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            // The ticket id parameter is required; navigating here without it throws before any
            // state changes.
            var ticketId = (string)navigationContext.Parameters[Parameters.TicketId];

            if (ticketId is null)
            {
                throw new ArgumentException("TicketId navigation parameter is required in split view model.");
            }

            var cancellationToken = CancellationToken.None;

            // Subscribed on every entry and removed in NavigateFrom, so user changes refresh the
            // commands only while this view is active. The immediate refresh covers a user who
            // changed while the view was away.
            authManager.UserChanged += AuthManager_UserChanged;
            OnUserContextChanged();
            
            navigationService = navigationContext.NavigationService;
            autoSubmit = false;

            // Loading continues in the background: errors go to OnSplitTicketError, and Prism's
            // continuation plus the automatic fill are attached to completion.
            var task = LoadTickets(ticketId, cancellationToken);

            task.OnError(OnSplitTicketError);
            task.OnCompleted(continuationCallback);

            task.OnCompleted(() =>
            {
                var canCreateMissingTicket = CanCreateMissingTicket();
                var canSelectMissingTicket = CanSelectMissingTicket();

                // Runs only when exactly one action is possible. For example, with the right side
                // empty and the user holding both CreateTicket and UpdateTicket, both are possible
                // and nothing happens automatically; with only CreateTicket, a split ticket is
                // created.
                if (canCreateMissingTicket ^ canSelectMissingTicket)//do only one action if create or select is possible
                {
                    if (canCreateMissingTicket)
                    {
                        CreateMissingTicket();
                    }
                    else if (canSelectMissingTicket)
                    {
                        SelectMissingTicket();
                    }
                }
            });
        }

        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            var leftTicket = LeftTicket;
            var rightTicket = RightTicket;

            // Compared by reference, so the left ticket is never removed here. Only the right
            // ticket is passed on, and RemoveEmptyTickets drops it unless it is empty.
            var removeEmptyViewModels = new[] { leftTicket, rightTicket }
                .Where(i => ReferenceEquals(i, leftTicket) is false)
                .ToArray();

            // Clearing through the setters detaches the ticket event handlers, so tickets changing
            // after leave no longer trigger notifications here.
            LeftTicket = null;
            RightTicket = null;

            lastLeftTicketId = leftTicket?.Id;
            // The right id is kept only when leaving for the close-ticket view, so only that route
            // restores the right side on return.
            lastRightTicketId = autoSubmit ? rightTicket?.Id : null;

            // Prism's continuation waits until the empty right ticket has been removed.
            RemoveEmptyTickets(removeEmptyViewModels)
                .OnCompleted(continuationCallback);

            authManager.UserChanged -= AuthManager_UserChanged;
        }

        #endregion

        #region IConfirmAsyncNavigationRequest

        public void ConfirmAsyncNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Navigation goes ahead at once when neither side is dirty.
            var isDirty = (LeftTicket?.IsDirty ?? false) || (RightTicket?.IsDirty ?? false);
            // Copied into a local so the value chosen at entry is the one the submit branch uses.
            var autoSubmit = this.autoSubmit;

            if (isDirty)
            {
                if (autoSubmit)
                {
                    // Navigation continues only after a successful submit. On error a toast is
                    // shown and the callback is not called, so the user stays on the split view.
                    Submit()
                        .OnSuccess(() => continuationCallback(obj: true))
                        .OnError(HandleSubmitError);
                }
                else
                {
                    var context = new MessageBoxContext
                    {
                        Title = "Ukončenie rozdelienia dokladov",
                        Message = "Prajete si uložiť presun položiek medzi účtami?",
                        Button = MessageBoxButton.YesNoAbort,
                        Callback = result => OnConfirmAsyncNavigationRequestConfirmed(result, continuationCallback),
                        YesActionText = "Uložiť",
                        NoActionText = "Zahodiť zmeny"
                    };

                    // The message box result is handled in
                    // OnConfirmAsyncNavigationRequestConfirmed, which decides whether navigation
                    // continues.
                    Interactivity.MessageBoxAsync(context);
                }
            }
            else
            {
                continuationCallback(obj: true);
            }
        }

        private bool HandleSubmitError(Exception ex)
        {
            // Logs the exception with the sync-failed message, shows the same message as a long
            // toast, and returns true in every case.
            var message = GeneralMessages.SyncTicketFailed;
            logger.LogError(ex, message);
            Interactivity.ToastAsync(message, TimeDuration.Long);

            return true;
        }

        private void OnConfirmAsyncNavigationRequestConfirmed(MessageBoxResult result, Action<bool> continuationCallback)
        {
            switch (result)
            {
                // Yes saves and continues only on success; No rejects changes on both sides and
                // continues; Cancel blocks navigation. Any other result calls no callback.
                case MessageBoxResult.Yes:
                    Submit().OnSuccess(() => continuationCallback(obj: true))
                        .OnError(HandleSubmitError);
                    break;
                case MessageBoxResult.No:
                    RejectChanges();
                    continuationCallback(obj: true);
                    break;
                case MessageBoxResult.Cancel:
                    continuationCallback(obj: false);
                    break;
                default:
                    break;
            }
        }

        private bool OnSplitTicketError(Exception ex)
        {
            // Logs the failure and shows an error notification with the exception text. Confirming
            // it runs OnSplitErrorConfirmed, which opens the tickets list.
            var message = GeneralMessages.SplitTicketFailed;
            logger.LogError(ex, message);
            var context = NotificationContext
                    .CreateError(message, ex.Message, OnSplitErrorConfirmed);
            
            Interactivity.NotificationAsync(context);

            return true;
        }

        private void OnSplitErrorConfirmed(INotificationContext obj)
        {
            GoToTickets();//The best we can do...
        }

        #endregion

        private void OnTicketClosed(EventContext<Ticket> context)
        {
            var closedTicket = context.Payload;
            var leftViewModel = LeftTicket;
            var rightViewModel = RightTicket;

            // Clears the side whose id matches the payload's id, checking the left side first; if
            // neither matches, nothing changes.
            if (leftViewModel is not null && closedTicket.Id == leftViewModel.Id)
            {
                LeftTicket = null;
            }
            else if (rightViewModel is not null && closedTicket.Id == rightViewModel.Id)
            {
                RightTicket = null;
            }
        }

        private void OnLeftTicketChanged(ITicketViewModel oldValue, ITicketViewModel newValue)
        {
            // GoBack depends only on the left ticket, so only a left change refreshes it.
            OnTicketChanged(oldValue, newValue);

            GoBackCommand.RaiseCanExecuteChanged();
        }


        private void OnRightTicketChanged(ITicketViewModel oldValue, ITicketViewModel newValue)
        {
            OnTicketChanged(oldValue, newValue);
        }

        private void OnTicketChanged(ITicketViewModel oldValue, ITicketViewModel newValue)
        {
            RaisePropertyChanged(nameof(HasBothTickets));

            // Handlers are removed from the outgoing ticket before being added to the incoming
            // one, so a replaced ticket stops raising split notifications. If the same view model
            // is later set again, it gets exactly one set of handlers.
            if (oldValue is not null)
            {
                oldValue.PropertyChanged -= Ticket_PropertyChanged;
                oldValue.SelectedItemChanged -= Ticket_SelectedItemChanged;
                oldValue.IsUpdateAvailableChanged -= OnTicketIsUpdateAvailableChanged;
                oldValue.IsRemovedChanged -= OnTicketIsRemovedChanged;
                oldValue.IsClosedChanged -= TicketIsClosedChanged;
            }

            if (newValue is not null)
            {
                newValue.PropertyChanged += Ticket_PropertyChanged;
                newValue.SelectedItemChanged += Ticket_SelectedItemChanged;
                newValue.IsUpdateAvailableChanged += OnTicketIsUpdateAvailableChanged;
                newValue.IsRemovedChanged += OnTicketIsRemovedChanged;
                newValue.IsClosedChanged += TicketIsClosedChanged;
            }

            // Every command that depends on which sides are filled is refreshed after the swap.
            SelectMissingTicketCommand.RaiseCanExecuteChanged();
            CreateMissingTicketCommand.RaiseCanExecuteChanged();
            MoveTicketItemCommand.RaiseCanExecuteChanged();
            GoToCloseTicketCommand.RaiseCanExecuteChanged();
        }

        private void Ticket_SelectedItemChanged(object sender, EventArgs e)
        {
            // A new selection changes whether the move command is allowed.
            MoveTicketItemCommand.RaiseCanExecuteChanged();
        }

        private void OnUserContextChanged()
        {
            SelectMissingTicketCommand.RaiseCanExecuteChanged();
            CreateMissingTicketCommand.RaiseCanExecuteChanged();
            MoveTicketItemCommand.RaiseCanExecuteChanged();
            GoToCloseTicketCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The command refresh is passed to DispatcherHelper.InvokeOnUI rather than run directly in
        /// the handler.
        /// </summary>
        private void AuthManager_UserChanged(Principal user)
        {
            DispatcherHelper.InvokeOnUI(() => OnUserContextChanged());
        }

        private void Ticket_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsEmpty and IsClosed feed CanGoToCloseTicket. Other property changes are
            // ignored here.
            switch (e.PropertyName)
            {
                case nameof(ITicketViewModel.IsEmpty):
                case nameof(ITicketViewModel.IsClosed):
                    GoToCloseTicketCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        private void TicketIsClosedChanged(object sender, EventArgs e)
        {
            // The sender is the ticket view model the handler was attached to in OnTicketChanged.
            var ticketViewModel = (ITicketViewModel)sender;
            var title = "Rozdelenie účtu bude zrušené.";
            var message = "Účet " + ticketViewModel.Name + " bol uzatvorený na inom zariadení.";
            var context = NotificationContext.CreateError(title, message);

            // After the notification completes, changes on both sides are rejected and then the
            // tickets list opens, in that order.
            Interactivity.NotificationAsync(context)
                .OnCompleted(RejectChanges)
                .OnCompleted(GoToTickets);
        }

        private void OnTicketIsUpdateAvailableChanged(object sender, EventArgs e)
        {
            // Same flow as TicketIsClosedChanged, raised when the ticket was updated from another
            // device.
            var ticketViewModel = (ITicketViewModel)sender;
            var title = "Rozdelenie účtu bude zrušené.";
            var message = "Účet " + ticketViewModel.Name + " bol upravený z iného zariadenia.";
            var context = NotificationContext.CreateError(title, message);

            Interactivity.NotificationAsync(context)
                .OnCompleted(RejectChanges)
                .OnCompleted(GoToTickets);
        }

        private void OnTicketIsRemovedChanged(object sender, EventArgs e)
        {
            // Same flow again, for a ticket removed elsewhere. The message comes from a resource
            // format filled with the ticket name.
            var ticketViewModel = (ITicketViewModel)sender;
            var title = "Rozdelenie účtu bude zrušené.";
            var message = GeneralMessages.TicketRemovedFormat.FormatWith(ticketViewModel.Name);
            var context = NotificationContext.CreateError(title, message);

            Interactivity.NotificationAsync(context)
                .OnCompleted(RejectChanges)
                .OnCompleted(GoToTickets);
        }

        private void OnApplicationClosing(EventContext<PreviewApplicationClosingContext> @event)
        {
        }
    }
}
