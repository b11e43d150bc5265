/*
 * Drives the ticket-closing screen: on navigation it loads the ticket, close options, amounts and
 * payment types, then closes the ticket with either one default payment (cash or card) or the
 * several payments entered in the amounts view model. All three close commands share one set of
 * enabling rules, and every change to the ticket, options, amounts, user, closing flag or default
 * payment types funnels into RaiseCloseTicketCommandsCanExecuteChanged so the buttons re-evaluate.
 * Closing publishes a cancellable preview event, then processes orders and closes the ticket
 * inside a retry loop driven by a confirmation dialog. NavigateTo must run before the commands can
 * act, and NavigateFrom unhooks handlers and clears the ticket so the shared instance can serve
 * the next navigation.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using CyroRex.Common;
using CyroRex.Data.DomainModel;
using CyroRex.Portos.POS.Common;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.mPOS.Core.Validators;
using CyroRex.mPOS.Core.Validators.Users;
using CyroRex.Validation;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Resources.Messages;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Common.Extensions;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Data.Extensions;
using CyroRex.mPOS.Core.Models.Primitives;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// Exported with a shared creation policy, so one instance serves every navigation; state is
    /// reset in NavigateFrom rather than by creating a new view model.
    /// </summary>
    [ExportViewModel("CloseTicketViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class CloseTicketViewModel : ViewModelBase, IAsyncNavigationAware, ICloseTicketViewModel
    {
        /// <summary>
        /// Backing field for Ticket; the ticket's event handlers are attached and detached in
        /// OnTicketChanged when the property changes.
        /// </summary>
        private ITicketViewModel ticket;
        /// <summary>
        /// Set while a close is in progress so a second click cannot start another close; changing
        /// it re-raises CanExecute through OnPropertyChanged.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// Captured in NavigateTo; until the first navigation it is null and GoBack does nothing.
        /// </summary>
        private IRegionNavigationJournal navigationJournal;

        /// <summary>
        /// Resolved from the payment type collection in NavigateTo; both single and multi close
        /// stay disabled while it is null, and it is passed along whenever payments are bound to
        /// the ticket.
        /// </summary>
        private PaymentType defaultCashPaymentType;

        /// <summary>
        /// Used only when the single-payment close is asked for the CreditCard category; if it is
        /// null that category cannot close.
        /// </summary>
        private PaymentType defaultCreditCardPaymentType;

        private readonly ITicketViewModelCache ticketViewModelCache;
        private readonly IEventAggregator eventAggregator;
        private readonly ITicketManager ticketManager;
        private readonly IAuthManager authManager;
        private readonly IInteractionService interactionService;
        private readonly IPaymentTypeNotificationAwareCollection paymentTypesCollection;
        private readonly ILogger logger;

        /// <summary>
        /// Only paymentTypesCollection is null-checked. The TicketClosedEvent subscription runs its
        /// handler on the UI thread and passes true to keep a strong reference to this subscriber,
        /// which suits the shared, long-lived instance.
        /// </summary>
        public CloseTicketViewModel(
            ILoggerFactory loggerFactory,
            ITicketViewModelCache ticketViewModelCache,
            ICloseTicketOptionsViewModel optionsViewModel,
            ICloseTicketAmountsViewModel amountsViewModel,
            IEventAggregator eventAggregator,
            ITicketManager ticketManager,
            IAuthManager authManager,
            IInteractionService interactionService,
            IPaymentTypeNotificationAwareCollection paymentTypesCollection)
            : base(CloseTicketViewModelValidator.Instance)
        {
            logger = loggerFactory.CreateLogger<CloseTicketViewModel>();
            this.ticketViewModelCache = ticketViewModelCache;
            this.eventAggregator = eventAggregator;
            this.ticketManager = ticketManager;
            this.authManager = authManager;
            this.interactionService = interactionService;
            this.paymentTypesCollection = paymentTypesCollection ?? throw new ArgumentNullException(nameof(paymentTypesCollection));

            // Commands
            this.SinglePaymentCloseCommand = new DelegateCommand<PaymentTypeCategory?>(this.OnSinglePaymentClose, this.CanSinglePaymentClose);
            // FromAsyncHandler wraps the Task-returning handler so it can be used as a command.
            this.MultiPaymentsCloseCommand = DelegateCommand.FromAsyncHandler(this.OnMultiPaymentClose, this.CanMultiPaymentClose);
            this.SingleOrMultiCloseCommand = new DelegateCommand<PaymentTypeCategory?>(OnSingleOrMultiPaymentClose, CanSingleOrMultiPaymentClose);
            this.GoBackCommand = new DelegateCommand(GoBack);

            this.Amounts = amountsViewModel;
            // The enabling rules read Amounts and Options state, so any property change on them
            // re-raises CanExecute on all three commands.
            this.Amounts.PropertyChanged += OnAmountsPropertyChanged;

            this.Options = optionsViewModel;
            this.Options.PropertyChanged += Options_PropertyChanged;

            // Subscriptions to events
            this.eventAggregator
                .GetEvent<TicketClosedEvent>()
                .Subscribe(this.OnTicketClosed, ThreadOption.UIThread, true);
        }

        public ICloseTicketAmountsViewModel Amounts { get; }

        public ICloseTicketOptionsViewModel Options { get; }

        public DelegateCommand<PaymentTypeCategory?> SinglePaymentCloseCommand { get; }

        public DelegateCommand MultiPaymentsCloseCommand { get; }

        public DelegateCommand<PaymentTypeCategory?> SingleOrMultiCloseCommand { get; }


        public ICommand GoBackCommand { get; }


        /// <summary>
        /// Explicit interface members expose the typed commands as plain ICommand to consumers of
        /// ICloseTicketViewModel.
        /// </summary>
        ICommand ICloseTicketViewModel.SinglePaymentCloseCommand => this.SinglePaymentCloseCommand;

        ICommand ICloseTicketViewModel.MultiPaymentsCloseCommand => this.MultiPaymentsCloseCommand;

        ICommand ICloseTicketViewModel.SingleOrMultiCloseCommand => this.SingleOrMultiCloseCommand;

      
        public ITicketViewModel Ticket
        {
            get => ticket;
            // OnTicketChanged is passed as the change callback and receives both the old and the
            // new ticket so handlers can move from one to the other.
            set => SetValueAndReturnIfChanged(ref ticket, value, this.OnTicketChanged);
        }

        public bool IsClosing
        {
            get => this.isClosing;
            private set => SetValue(ref this.isClosing, value);
        }

        public PaymentType DefaultCashPaymentType
        {
            get => this.defaultCashPaymentType;
            private set => this.SetValue(ref this.defaultCashPaymentType, value);
        }

        public PaymentType DefaultCreditCardPaymentType
        {
            get => this.defaultCreditCardPaymentType;
            private set => this.SetValue(ref this.defaultCreditCardPaymentType, value);
        }

        /// <summary>
        /// IsClosing and both default payment types are read by every CanExecute check, so a change
        /// to any of them must refresh the commands.
        /// </summary>
        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);
            if (propertyName == nameof(this.IsClosing) ||
                propertyName == nameof(DefaultCashPaymentType) ||
                propertyName == nameof(DefaultCreditCardPaymentType))
            {
                this.RaiseCloseTicketCommandsCanExecuteChanged();
            }
        }

        private void RaiseCloseTicketCommandsCanExecuteChanged()
        {
            this.SinglePaymentCloseCommand.RaiseCanExecuteChanged();
            this.MultiPaymentsCloseCommand.RaiseCanExecuteChanged();
            this.SingleOrMultiCloseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only a closed ticket with the same Id as the current one matters; when Ticket is null
        /// the comparison is false and nothing happens.
        /// </summary>
        private void OnTicketClosed(Ticket closedTicket)
        {
            if (this.Ticket?.Id == closedTicket.Id)
            {
                this.RaiseCloseTicketCommandsCanExecuteChanged();
            }
        }

        private void OnTicketChanged(ITicketViewModel oldTicket, ITicketViewModel ticket)
        {
            var cashier = UserInfo.Create(this.authManager.User.Identity);

            // Detaching from the previous ticket stops its later events from refreshing this view
            // model's commands after it has moved on.
            if (oldTicket != null)
            {
                oldTicket.CloseTicketCommand.CanExecuteChanged -= CloseTicketCommandCanExecuteChanged;
                oldTicket.OrderProcessStatusChanged -= OnTicketOrderProcessStatusChanged;
                oldTicket.UpdateStatusChanged -= OnTicketUpdateStatusChanged;
                oldTicket.CloseStatusChanged -= TicketCloseStatusChanged;
                ((INotifyPropertyChanged)oldTicket).PropertyChanged -= Ticket_PropertyChanged;
            }

            if (ticket != null)
            {
                var clonedPayments = ticket.Payments.DeepClone();

                ticket.CloseTicketCommand.CanExecuteChanged += CloseTicketCommandCanExecuteChanged;
                ticket.OrderProcessStatusChanged += OnTicketOrderProcessStatusChanged;
                ticket.UpdateStatusChanged += OnTicketUpdateStatusChanged;
                ticket.CloseStatusChanged += TicketCloseStatusChanged;
                ((INotifyPropertyChanged)ticket).PropertyChanged += Ticket_PropertyChanged;
                // Order processing starts as soon as a ticket is attached; the returned task is
                // not awaited here.
                ticket.ProcessOrders(CancellationToken.None);
            }
            // Raised even when the new ticket is null so the commands switch to disabled.
            this.RaiseCloseTicketCommandsCanExecuteChanged();
        }

        private void Ticket_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the net total affects whether the amounts can be paid, so other ticket property
            // changes are ignored.
            if (e.PropertyName == nameof(ITicketViewModel.TotalAmountNetto))
            {
                RaiseCloseTicketCommandsCanExecuteChanged();
            }
        }

        /// <summary>
        /// Commands are refreshed first so they reflect the new status; a ProcessError status then
        /// asks the user whether to retry, handled in OnOrderProcessErrorConfirmed.
        /// </summary>
        private void OnTicketOrderProcessStatusChanged(object sender, TicketOrderProcessStatusChangedEventArgs e)
        {
            this.RaiseCloseTicketCommandsCanExecuteChanged();
            if (e.Status == TicketOrderProcessStatus.ProcessError)
            {
                var confirmationContext = ConfirmationContext.CreateError("Spracovanie objednávok zlyhalo. Zopakovať?", OnOrderProcessErrorConfirmed);
                this.Interactivity.ConfirmationAsync(confirmationContext);
            }
        }

        /// <summary>
        /// Reads Ticket when the dialog is answered, so a confirmation that arrives after
        /// navigating away (Ticket null) does nothing.
        /// </summary>
        private void OnOrderProcessErrorConfirmed(IConfirmationContext context)
        {
            var ticket = Ticket;
            if (context.Confirmed && ticket != null)
            {
                ticket.ProcessOrders(CancellationToken.None);
            }
        }

        /// <summary>
        /// Stores the sender straight into the backing field, which skips OnTicketChanged and
        /// property notification; order processing is restarted only when the update status is
        /// Resolved.
        /// </summary>
        private void OnTicketUpdateStatusChanged(object sender, ResourceUpdateStatusEventArgs e)
        {
            this.ticket = (ITicketViewModel)sender;

            if (e.Status == ResourceUdpateStatus.Resolved)
            {
                ticket.ProcessOrders(CancellationToken.None);
            }
        }

        private void Options_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseCloseTicketCommandsCanExecuteChanged();
        }

        private void OnAmountsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseCloseTicketCommandsCanExecuteChanged();
        }

        /// <summary>
        /// User changes are marshalled to the UI thread before options and commands are touched;
        /// subscribed in NavigateTo and removed in NavigateFrom.
        /// </summary>
        void AuthManager_UserChanged(Principal user) => DispatcherHelper.InvokeOnUI(() => this.OnUserChanged(user));

        /// <summary>
        /// Roles are applied to the options first, then commands refresh because the close checks
        /// also test the current user's roles.
        /// </summary>
        private void OnUserChanged(Principal principal)
        {
            this.Options.ApplyUserRoles(principal);
            this.RaiseCloseTicketCommandsCanExecuteChanged();
        }

        private void TicketCloseStatusChanged(object sender, TicketCloseStatusChangedEventArgs e)
        {
            this.RaiseCloseTicketCommandsCanExecuteChanged();
        }

        private void CloseTicketCommandCanExecuteChanged(object sender, EventArgs e)
        {
            this.RaiseCloseTicketCommandsCanExecuteChanged();
        }

        /// <summary>
        /// Repeats the key enabling checks because the handler can be invoked directly; for
        /// example, CreditCard with DefaultCreditCardPaymentType null finds no payment type and
        /// returns without closing.
        /// </summary>
        private async void OnSinglePaymentClose(PaymentTypeCategory? paymentTypeCategory)
        {
            var ticket = this.Ticket;
            if (ticket == null ||
                IsClosing ||
                paymentTypeCategory == null ||
                !TryGetDefaultPaymentTypeForCategory(paymentTypeCategory.Value, out var paymentType))
            {
                return;
            }

            // Setting IsClosing disables all three commands through OnPropertyChanged until the
            // close returns.
            this.IsClosing = true;
            logger.LogDebug("Binding single payment of category {paymentTypeCategory} to ticket with ID {ticketId}", paymentTypeCategory, ticket.Id);

            // The chosen payment type is bound as the single payment, with the cash type passed
            // alongside it.
            Amounts.BindSinglePaymentTo(ticket, paymentType, this.DefaultCashPaymentType);

            await this.CloseTicket(ticket, CancellationToken.None).ConfigureAwait(true);

            // Reset once CloseTicket returns, whether the ticket closed, the preview event
            // cancelled it or the user declined a retry.
            this.IsClosing = false;
        }

        /// <summary>
        /// Every condition must hold: for example, Cash with a default cash type set, an executable
        /// ticket close command, amounts payable in one cash payment, the user passing the role
        /// check and no validation errors enables the command; any single false disables it.
        /// </summary>
        private bool CanSinglePaymentClose(PaymentTypeCategory? paymentTypeCategory)
        {
            var ticket = Ticket;
            return paymentTypeCategory != null &&
                !IsClosing &&
                TryGetDefaultPaymentTypeForCategory(paymentTypeCategory.Value, out var paymentType) &&
                (ticket != null && ticket.CloseTicketCommand.CanExecute()) &&
                (this.DefaultCashPaymentType != null) &&
                (Amounts.CanBePaidBySinglePayment(paymentTypeCategory.Value)) &&
                (this.authManager.User.IsInRoles(Roles.AuthorizeUserToProvideTips, Roles.Helper)) &&
                !HasErrors;
        }

        /// <summary>
        /// Only Cash and CreditCard map to a default type; any other category yields null and
        /// false.
        /// </summary>
        private bool TryGetDefaultPaymentTypeForCategory(PaymentTypeCategory paymentTypeCategory, out PaymentType paymentType)
        {
            switch (paymentTypeCategory)
            {
                case PaymentTypeCategory.Cash:
                    paymentType = this.DefaultCashPaymentType;
                    break;
                case PaymentTypeCategory.CreditCard:
                    paymentType = this.DefaultCreditCardPaymentType;
                    break;
                default:
                    paymentType = null;
                    break;
            }

            return paymentType != null;
        }

        /// <summary>
        /// Same guard and IsClosing bracket as the single-payment path, but the amounts view model
        /// binds all entered payments itself.
        /// </summary>
        private async Task OnMultiPaymentClose()
        {
            var ticket = Ticket;
            if (ticket == null || IsClosing)
            {
                return;
            }

            this.IsClosing = true;
            logger.LogDebug("Binding payments to ticket with ID {ticketId}", ticket.Id);

            Amounts.BindPaymentsTo(ticket, this.DefaultCashPaymentType);

            await this.CloseTicket(ticket, CancellationToken.None).ConfigureAwait(true);

            this.IsClosing = false;
        }

        /// <summary>
        /// Unlike the single-payment check, this also requires a non-empty ticket that is not
        /// already closing on its own side.
        /// </summary>
        private bool CanMultiPaymentClose()
        {
            var ticket = Ticket;
            return ticket != null &&
                !IsClosing &&
                !ticket.IsEmpty &&
                !ticket.IsClosing &&
                (ticket.CloseTicketCommand.CanExecute()) &&
                (this.DefaultCashPaymentType != null) &&
                (Amounts.CanBePaidByMultiPayment()) &&
                (this.authManager.User.IsInRoles(Roles.AuthorizeUserToProvideTips, Roles.Helper)) &&
                !this.HasErrors;
        }

        /// <summary>
        /// The mode is read at execution time; in multi-payment mode the category argument is
        /// ignored.
        /// </summary>
        private void OnSingleOrMultiPaymentClose(PaymentTypeCategory? paymentTypeCategory)
        {
            if (this.Amounts.IsMultiPaymentModeActive)
            {
                this.OnMultiPaymentClose();
            }
            else
            {
                this.OnSinglePaymentClose(paymentTypeCategory);
            }
        }

        /// <summary>
        /// Uses the same mode test as the execute handler so the enabled state matches the path
        /// that will run.
        /// </summary>
        private bool CanSingleOrMultiPaymentClose(PaymentTypeCategory? paymentTypeCategory)
        {
            return this.Amounts.IsMultiPaymentModeActive ?
                this.CanMultiPaymentClose() :
                this.CanSinglePaymentClose(paymentTypeCategory);
        }

        /// <summary>
        /// Returns without throwing for the preview failure, preview cancellation and declined
        /// retry paths shown, reporting each to the user through the interaction services.
        /// </summary>
        private async Task CloseTicket(ITicketViewModel ticket, CancellationToken cancellationToken)
        {
            if (ticket == null) throw new ArgumentNullException(nameof(ticket));

            var interactivity = this.Interactivity;

            // Built before the preview event so a footer supplied by subscribers can be written
            // into it.
            TicketCloseContext closeContext = this.Options.BuildCloseContext();

            // Raise preview ticket closing event.
            try
            {
                var previewTicketClosingContext = new PreviewTicketClosingContext(ticket.GetUnderlyingModel());
                // Published on a thread-pool thread; subscribers may mark closing cancelled, give
                // a reason, or supply a ticket footer on the shared context.
                await Task.Run(() => this.eventAggregator.GetEvent<PreviewTicketClosingEvent>().Publish(previewTicketClosingContext)).ConfigureAwait(true);

                if (previewTicketClosingContext.IsClosingCancelled)
                {
                    // Falls back to the generic cancellation message when subscribers cancel
                    // without a reason.
                    var cancellationReason = !string.IsNullOrEmpty(previewTicketClosingContext.CancellationReason) ?
                        previewTicketClosingContext.CancellationReason :
                        GeneralMessages.TicketClosingCancelled;

                    var notificationcancelledContext = new NotificationContext() { Content = cancellationReason, Title = GeneralMessages.TicketClosing };

                    await interactivity.NotificationAsync(notificationcancelledContext).ConfigureAwait(true);

                    return;
                }
                else if (!string.IsNullOrEmpty(previewTicketClosingContext.TicketFooter))
                {
                    // The footer override applies only when closing was not cancelled and the
                    // supplied footer is non-empty.
                    closeContext.Fiscal.Ticket.FormOptions.FooterText =
                        (ReceiptText)previewTicketClosingContext.TicketFooter;
                }
            }
            catch (Exception ex)
            {
                var message = GeneralMessages.CloseTicketFailed;
                logger.LogError(ex, message);

                var notificationContext = NotificationContext.CreateError(message, ex.Message);
                interactionService.NotificationAsync(notificationContext);
                return;
            }

            // Repeats order processing and closing until both succeed in one pass or the user
            // declines a retry.
            bool ranToCompletion = false;
            while (!ranToCompletion)
            {
                try
                {
                    logger.LogInformation("Processing orders for ticket {id}", ticket.Id);
                    // Orders are processed again on each attempt so pending orders are settled
                    // before Close is called.
                    await ticket.ProcessOrders(cancellationToken).ConfigureAwait(true);

                    logger.LogInformation("Closing ticket {id}", ticket.Id);
                    await ticket.Close(closeContext, cancellationToken).ConfigureAwait(true);
                    interactivity.ToastAsync(GeneralMessages.TicketIsClosedFormat.FormatWith(ticket.Name), TimeDuration.FourSeconds).ConfigureAwait(true);

                    ranToCompletion = true;

                }
                catch (Exception ex)
                {
                    // Any failure in this attempt shows a retry/cancel confirmation; confirming
                    // lets the loop run another attempt.
                    string message = GeneralMessages.CloseTicketFailed;
                    var notificationContext = new ConfirmationContext
                    {
                        Title = message,
                        Content = ex.Message,
                        OkActionText = "Skúsiť znova",
                        CancelActionText = "Zrušiť",
                        Level = NotificationLevel.Error
                    };

                    logger.LogError(ex, message);
                    logger.LogInformation("Raising retry confirmation for closing ticket {id}", ticket.Id);
                    var confirmationResult = await interactivity.ConfirmationAsync(notificationContext).ConfigureAwait(true);
                    if (confirmationResult.Confirmed)
                    {
                        logger.LogInformation("User confirmed retry confirmation for closing ticket {id}", ticket.Id);
                    }
                    else
                    {
                        // raise TicketClosingFailedEvent event
                        logger.LogInformation("User rejected retry confirmation for closing ticket {id}. Raising TicketClosingFailedEvent event.", ticket.Id);
                        // Declining publishes TicketClosingFailedEvent with the ticket model and
                        // the exception, then ends the close.
                        var context = new TicketClosingFailedContext(ticket.GetUnderlyingModel(), ex);
                        await Task.Run(() => this.eventAggregator.GetEvent<TicketClosingFailedEvent>().Publish(context)).ConfigureAwait(true);
                        return;
                    }
                }
            }
        }

        private void GoBack()
        {
            this.navigationJournal?.GoBack();
        }

        /// <summary>
        /// Always true, so this instance handles every navigation to the view regardless of its
        /// parameters.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// The continuation callback must be invoked once: the continued flag ensures the catch
        /// block calls it only when the success path did not.
        /// </summary>
        public async void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            var continued = false;
            try
            {
                this.navigationJournal = navigationContext.NavigationService.Journal;

                var ct = CancellationToken.None;
                var navParams = new CloseTicketNavigationParameters(navigationContext.Parameters);
                string ticketId = navParams.TicketId;
                // The ticket model is fetched before options and amounts are loaded, and the view
                // model is created only after both have their data.
                var model = await this.ticketManager.GetAsync(ticketId, ct).ConfigureAwait(true);

                await this.Options.EnsureDataLoaded().ConfigureAwait(true);
                await Amounts.EnsureDataLoaded().ConfigureAwait(true);

                // Returns a cached view model for this id or creates one from the model; assigning
                // Ticket attaches handlers and starts order processing.
                this.Ticket = this.ticketViewModelCache.GetOrCreate(ticketId, model);

                var closeContext = navParams.TicketCloseContext;
                // Options and amounts receive the ticket only after their data is loaded and
                // Ticket is set.
                await this.Options.ApplyTicketAsync(this.Ticket, closeContext).ConfigureAwait(true);
                this.Amounts.SetTicket(this.Ticket);

                await this.paymentTypesCollection.EnsureDataLoaded().ConfigureAwait(true);
                // The lookup's result flag is not checked; whatever value comes back is stored,
                // and a null default type keeps the matching close commands disabled.
                this.paymentTypesCollection.TryGetByCategory(PaymentTypeCategory.Cash, out var defaultCashPaymentType);
                this.DefaultCashPaymentType = defaultCashPaymentType;

                this.paymentTypesCollection.TryGetByCategory(PaymentTypeCategory.CreditCard, out var defaultCreditCardPaymentType);
                this.DefaultCreditCardPaymentType = defaultCreditCardPaymentType;

                // Subscribing and then applying the current user immediately makes roles correct
                // even if no user change event arrives.
                this.authManager.UserChanged += AuthManager_UserChanged;
                this.OnUserChanged(authManager.User);

                // The continuation runs here after all loading succeeds; if loading fails, the
                // error is logged and the callback is invoked from the catch block.
                continued = true;
                continuationCallback.Invoke();

                // Published after the continuation, so an exception here is logged but does not
                // invoke the callback a second time.
                RaiseTicketCloseEnteredEvent(model);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Navigation to close ticket failed.");
                if (!continued)
                {
                    continuationCallback.Invoke();
                }
            }
        }

        private void RaiseTicketCloseEnteredEvent(Ticket ticket)
        {
            var payload = new TicketCloseEnteredEventArgs(ticket);
            this.eventAggregator
                .GetEvent<TicketCloseEnteredEvent>()
                .Publish(payload);
        }

        /// <summary>
        /// Unsubscribes from user changes, clears the entered amounts and nulls Ticket, which
        /// detaches the ticket handlers through OnTicketChanged and disables the commands.
        /// </summary>
        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            this.authManager.UserChanged -= AuthManager_UserChanged;

            this.Amounts.Clear();

            // set current ticket as null, so viewmodel can be reused next time.
            this.Ticket = null;

            continuationCallback.Invoke();
        }

        /// <summary>
        /// One shared validator instance is handed to the base class; its results feed HasErrors,
        /// which both close checks require to be false.
        /// </summary>
        private sealed class CloseTicketViewModelValidator : BaseFluentValidator<CloseTicketViewModel>
        {
            #region Singleton 

            public static CloseTicketViewModelValidator Instance { get; } = new CloseTicketViewModelValidator();

            #endregion
        }
    }
}
