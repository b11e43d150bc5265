/*
 * Drives the sale screen for a single ticket. Navigating here with a ticket id loads the ticket
 * through the ticket manager and wraps it with the view-model cache. The result is exposed as
 * Ticket, whose events, together with the signed-in user's roles and device settings, keep every
 * command's can-execute state current. PLU selections from the event aggregator become ticket
 * items; each may be confirmed in a dialog, is then merged into or added to the ticket, and may
 * bring a packaging item with it. Leaving the view first confirms navigation: in automatic sale
 * mode an empty ticket bound for HomeView is removed, and otherwise the ticket is submitted and
 * its orders processed. Closed tickets can be copied, refunded, or refunded and reopened for a new
 * payment, and application closing offers to save unsaved work.
 */
using FluentValidation;
using FluentValidation.Internal;
using Microsoft.Extensions.Logging;
using CyroRex.Common.Extensions;
using CyroRex.Portos.POS.Common.Commands;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Extensions;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Common.Interactions;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Constants;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Extensions;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models.Menus.Sale;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators;
using CyroRex.Portos.POS.Resources.Messages;
using CyroRex.Threading.Tasks.Extensions;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Diagnostics;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models.Parameters;
using CyroRex.Reflection.Extensions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using Sale = CyroRex.Portos.POS.Modules.PresentationLogicModule.Models.Menus.Sale.Sale;
using System.ComponentModel.Composition;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// The shared creation policy makes the container hand out one instance, so the fields below
    /// carry over from one visit to the next, and each NavigateTo reads the mode flag, the user and
    /// the ticket again.
    /// </summary>
    [ExportViewModel(Names.SaleViewModel)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class SaleViewModel : Page, IAsyncNavigationAware, IConfirmAsyncNavigationRequest
    {
        /// <summary>
        /// Set from the "automaticSaleMode" navigation parameter on each NavigateTo. It changes
        /// where GoBack returns, disables the split command, suppresses the removal toast, and lets
        /// an empty ticket be removed when leaving for HomeView.
        /// </summary>
        private bool isInAutomaticSaleMode;
        /// <summary>
        /// Copied from the device settings in OnUserContextChanged; when true, MergeOrAddTicketItem
        /// calls MergeOrAdd, otherwise it calls a plain Add.
        /// </summary>
        private bool mergeTicketItems;
        /// <summary>
        /// Copied from the device OpenedPrices setting. Together with a zero price and a non-fixed
        /// PLU, it forces the item confirmation dialog.
        /// </summary>
        private bool openedPricesByDeviceSettings;
        /// <summary>
        /// Copied from the device MaxQuantity setting and handed to MergeOrAdd as the merge limit.
        /// </summary>
        private decimal maxQuantity;
        /// <summary>
        /// Fixed once in the constructor from the TouchUI module settings. It is used only when a
        /// PLU selection arrives without a quantity and no earlier rule has already decided whether
        /// the dialog is shown.
        /// </summary>
        private readonly TicketItemConfirmationDialogShowMode ticketItemConfirmationDialogShowMode;
        /// <summary>
        /// Backing field that only the Ticket setter writes, so event handlers are always moved
        /// from the old ticket to the new one.
        /// </summary>
        private ITicketViewModel ticket;
        /// <summary>
        /// Null until the first NavigateToAsync stores the region's navigation service. CanGoBack
        /// checks it, and the command handlers read it directly.
        /// </summary>
        private IRegionNavigationService navigationService;
        private bool enableAutoLogout;
        private readonly ITicketManager ticketManager;
        private readonly IFiscalManager fiscalManager;
        private readonly IOrderManager orderService;
        private readonly IPaymentTypeManager paymentTypeManager;
        private readonly IAuthManager authManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IMenuManager menuManager;
        private readonly IInputBindingManager inputBindingManager;
        private readonly ITicketItemPluFactory ticketItemPluFactory;
        private readonly ITicketItemViewModelFactory ticketItemViewModelFactory;
        private readonly ITicketViewModelCache ticketViewModelCache;
        /// <summary>
        /// Created in the constructor over the same ticket manager. RefundAndPayTicket uses it to
        /// update the storno ticket and the reopened ticket in one batch.
        /// </summary>
        private readonly BatchTicketUpdateService batchTicketUpdateService;
        private readonly ILogger logger;

        /// <summary>
        /// Dependencies are stored first because the rest of the constructor uses them: settings
        /// decide the dialog mode, commands are built against their can-execute methods, and event
        /// subscriptions and key bindings are registered last.
        /// </summary>
        public SaleViewModel(
            ILoggerFactory loggerFactory,
            IAppSettings appSettings,
            ITicketManager ticketManager,
            IFiscalManager fiscalManager,
            IOrderManager orderService,
            IPaymentTypeManager paymentTypeManager,
            IAuthManager authManager,
            IEventAggregator eventAggregator,
            IMenuManager menuManager,
            IInputBindingManager inputBindingManager,
            ITicketItemPluFactory ticketItemPluFactory,
            ITicketItemViewModelFactory ticketItemViewModelFactory,
            ITicketViewModelCache ticketViewModelCache)
        {
            logger = loggerFactory.CreateLogger<SaleViewModel>();
            this.ticketManager = ticketManager;
            this.fiscalManager = fiscalManager;
            this.orderService = orderService;
            this.paymentTypeManager = paymentTypeManager;
            this.authManager = authManager;
            this.eventAggregator = eventAggregator;
            this.menuManager = menuManager;
            this.inputBindingManager = inputBindingManager;
            this.ticketItemPluFactory = ticketItemPluFactory;
            this.ticketItemViewModelFactory = ticketItemViewModelFactory;
            this.ticketViewModelCache = ticketViewModelCache;

            batchTicketUpdateService = new BatchTicketUpdateService(ticketManager);

            // The explicit TicketItemDialogShowMode setting is read as a nullable value with a
            // null default, so an absent entry can be told apart from any real mode.
            var settings = appSettings.GetSettingsForModule("TouchUI");
            var dialogShowMode = settings.GetValue<TicketItemConfirmationDialogShowMode?>("TicketItemDialogShowMode", null);
            if (dialogShowMode.HasValue)
                ticketItemConfirmationDialogShowMode = dialogShowMode.Value;
            else
            {
                // With no explicit mode, the boolean flag picks one. For example, true gives
                // OnSplittablePlus, so only splittable PLUs raise the dialog; false or a missing
                // value gives Always.
                var skipConfirmatinOnSplittablePlu = settings.GetValue("SkipTicketItemDialogOnSplittablePLU", false);
                ticketItemConfirmationDialogShowMode = skipConfirmatinOnSplittablePlu
                    ? TicketItemConfirmationDialogShowMode.OnSplittablePlus
                    : TicketItemConfirmationDialogShowMode.Always;
            }

            // ProcessOrders is synchronous and only starts a background task. The drawer, copy and
            // refund handlers are async methods wrapped by FromAsyncHandler.
            ProcessOrdersCommand = new DelegateCommand(ProcessOrders, CanProcessOrders);
            OpenDrawerCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OpenDrawer, CanOpenDrawer);
            TicketCopyCommand = DelegateCommand.FromAsyncHandler(PrintTicketCopy, CanPrintTicketCopy);
            RefundTicketCommand = DelegateCommand.FromAsyncHandler(RefundTicket, CanRefundTicket);
            RefundAndPayTicketCommand = DelegateCommand.FromAsyncHandler(RefundAndPayTicket, CanRefundAndPayTicket);
            // The three navigation commands use FreezableDelegateCommand, while the remaining
            // commands use DelegateCommand.
            GoBackCommand = new FreezableDelegateCommand(GoBack, CanGoBack);
            GoToCloseTicketCommand = new FreezableDelegateCommand(GoToCloseTicket, CanGoToCloseTicket);
            GoToSplitTicketCommand = new FreezableDelegateCommand(GoToSplitTicket, CanGoToSplitTicket);
            CustomerDetailCommand = new DelegateCommand(GoToCustomerDetail, CanGoToCustomerDetail);
            TicketNameDialogRequest = new InteractionRequest<TicketConfirmation>();
            TicketDiscountDialogRequest = new InteractionRequest<TicketConfirmation>();
            CreditTicketItemDialogRequest = new InteractionRequest<CreditTicketItemConfirmation>();
            // Both ticket dialogs share CanEditTicket and receive the current Ticket through
            // RaiseTicketDialog.
            TicketNameCommand = new DelegateCommand(() => RaiseTicketDialog(TicketNameDialogRequest, "Premenovať účet"), CanEditTicket);
            TicketDiscountCommand = new DelegateCommand(() => RaiseTicketDialog(TicketDiscountDialogRequest, "Zľava na účet"), CanEditTicket);
            // Prism's keepSubscriberReferenceAlive argument is true, so the aggregator keeps
            // strong references to these handlers. The PLU handler re-dispatches to the UI thread
            // before doing any work.
            this.eventAggregator.GetEvent<PluSelectedEvent>().Subscribe(InvokeOnPluSelectedOnUI, true);
            this.eventAggregator.GetEvent<PreviewApplicationClosingEvent>().Subscribe(OnPreviewApplicationClosing, true);

            // Must run after GoToCloseTicketCommand is assigned, because the F12 binding captures
            // the command instance.
            RegisterMenuActions();
        }

        #region Properties

        /// <summary>
        /// Command to go back to the first of the home, tickets or closed tickets views.
        /// </summary>
        public FreezableDelegateCommand GoBackCommand { get; private set; }

        /// <summary>
        /// Command to go to the <see cref="SplitView"/>.
        /// </summary>
        public FreezableDelegateCommand GoToSplitTicketCommand { get; private set; }

        /// <summary>
        /// Command to go to the <see cref="CloseTicketView"/>.
        /// </summary>
        public FreezableDelegateCommand GoToCloseTicketCommand { get; private set; }

        /// <summary>
        /// Command to go to the <see cref="CustomerDetailView"/> of the ticket's customer.
        /// </summary>
        public DelegateCommand CustomerDetailCommand { get; private set; }

        /// <summary>
        /// Command to print a copy of the closed ticket.
        /// </summary>
        public DelegateCommand TicketCopyCommand { get; private set; }

        /// <summary>
        /// Command to refund the closed ticket.
        /// </summary>
        public DelegateCommand RefundTicketCommand { get; private set; }

        /// <summary>
        /// Command to refund the closed ticket and reopen it for a new payment.
        /// </summary>
        public DelegateCommand RefundAndPayTicketCommand { get; private set; }

        /// <summary>
        /// Command to process orders of current sale.
        /// </summary>
        public DelegateCommand ProcessOrdersCommand { get; private set; }

        /// <summary>
        /// Command to open the drawer.
        /// </summary>
        public SingleAsyncRequestDelegateCommand OpenDrawerCommand { get; private set; }

        /// <summary>
        /// Gets the request of the form, used to confirm ticket item.
        /// </summary>
        /// <value>The item name form request.</value>
        public InteractionRequest<TicketConfirmation> TicketNameDialogRequest { get; private set; }

        /// <summary>
        /// Gets the request of the dialog that sets the discount rate of the whole ticket.
        /// </summary>
        public InteractionRequest<TicketConfirmation> TicketDiscountDialogRequest { get; private set; }

        /// <summary>
        /// Gets the request of the dialog that credits a picked credit item to the ticket's customer card.
        /// </summary>
        public InteractionRequest<CreditTicketItemConfirmation> CreditTicketItemDialogRequest { get; private set; }

        /// <summary>
        /// Command to rename the ticket and set its purchase type.
        /// </summary>
        public DelegateCommand TicketNameCommand { get; private set; }

        /// <summary>
        /// Command to set the discount of the ticket.
        /// </summary>
        public DelegateCommand TicketDiscountCommand { get; private set; }

        /// <summary>
        /// Gets or sets the navigation service.
        /// </summary>
        /// <value>The navigation service.</value>
        private IRegionNavigationService NavigationService
        {
            // Reads the same field that GoBack, GoToCloseTicket, GoToSplitTicket and
            // GoToCustomerDetail use directly.
            get { return navigationService; }
            // Assigned in NavigateToAsync from the incoming navigation context.
            set { SetValue(ref navigationService, value); }
        }

        /// <summary>
        /// Gets the ticket.
        /// </summary>
        public ITicketViewModel Ticket
        {
            get => ticket;
            private set
            {
                // ITicketViewModel is an interface, so != compares references. Assigning the same
                // instance again does nothing and raises no notifications.
                if (ticket != value)
                {
                    // The old value is kept so OnTicketChanged can detach the handlers from it.
                    var oldValue = ticket;
                    ticket = value;
                    // Event subscriptions move before any notification is raised, so listeners
                    // that react to the change already see handlers attached only to the new
                    // ticket.
                    OnTicketChanged(oldValue, value);
                    // Ticket is raised by name, and then every property is raised, because most
                    // bound values depend on the ticket.
                    RaisePropertyChanged(nameof(Ticket));
                    RaiseAllPropertiesChanged();
                    // The commands that depend on the ticket are asked again too.
                    RaiseNavigationCommandsCanExecuteChanged();
                }
            }
        }
        #endregion

        #region Command handlers

        /// <summary>
        /// The ticket is captured locally so the success toast and the error handler both refer to
        /// the ticket that was processed, even if Ticket changes before the task finishes.
        /// </summary>
        private void ProcessOrders()
        {
            var ticket = Ticket;
            // The task is not awaited; its outcome is reported only through the continuations
            // below. The true argument differs from the false that SubmitTicket passes.
            Task task = ticket.ProcessOrders(CancellationToken.None, true);
            // The success message is formatted now, with the ticket name as it is when processing
            // starts.
            string successMessage = GeneralMessages.ProcessOrdersCompletedFormat.FormatWith(ticket.Name);
            _ = task.OnSuccess(() => Interactivity.ToastAsync(successMessage, TimeDuration.ThreeSeconds)).
                OnError(ex => HandleProcessOrdersError(ticket, ex));
        }

        /// <summary>
        /// Requires a ticket and the ProcessOrders role.
        /// </summary>
        private bool CanProcessOrders() => Ticket is { } && authManager.User.IsInRole(Roles.ProcessOrders);

        /// <summary>
        /// Opens the drawer of the user's default fiscal device. Any failure is reported as an
        /// alert notification carrying the exception message and is not rethrown.
        /// </summary>
        private async Task OpenDrawer()
        {
            var fiscalName = authManager.User.Identity.GetDefaultFiscalName();
            var cancellationToken = CancellationToken.None;
            try
            {
                await fiscalManager.OpenDrawer(fiscalName, cancellationToken);
            }
            catch (Exception ex)
            {
                var context = new NotificationContext
                {
                    Title = GeneralMessages.DrawerOpeningFailed,
                    Content = ex.Message,
                    Level = NotificationLevel.Alert
                };
                await Interactivity.NotificationAsync(context);
            }
        }

        /// <summary>
        /// Only the OpenDrawer role is checked; no ticket is needed.
        /// </summary>
        private bool CanOpenDrawer() => authManager.User.IsInRole(Roles.OpenDrawer);

        /// <summary>
        /// The dialogs edit the open ticket in place; each checks the user's role for its own OK.
        /// </summary>
        private void RaiseTicketDialog(InteractionRequest<TicketConfirmation> request, string title) =>
            request.Raise(new TicketConfirmation { Title = title, Ticket = Ticket });

        /// <summary>
        /// Both the rename dialog and the discount dialog need a ticket that exists and is not
        /// read-only.
        /// </summary>
        private bool CanEditTicket() => Ticket is not null && Ticket.IsReadOnly is false;

        /// <summary>
        /// Prints a copy of the closed ticket's fiscal record after a Yes/No confirmation. The
        /// fiscal device, receipt number and daily report number all come from the ticket's
        /// CloseInfo.
        /// </summary>
        private async Task PrintTicketCopy()
        {
            var context = new MessageBoxContext
            {
                Title = "Tlač kópie dokladu",
                Button = MessageBoxButton.YesNo,
                Message = "Naozaj si prajete vytlačiť kópiu dokladu?",
                YesActionText = "Áno, tlačiť",
            };

            // ConfigureAwait(true) resumes on the UI context, so Ticket is read on the UI thread
            // after the dialog.
            var result = await Interactivity.MessageBoxAsync(context).ConfigureAwait(true);
            if (result == MessageBoxResult.Yes)
            {
                // CanPrintTicketCopy enables this only for a closed ticket, which is the state
                // whose CloseInfo this method reads.
                var ticket = Ticket;
                var cancellationToken = CancellationToken.None;
                var closeInfo = ticket.CloseInfo;
                var fiscalName = closeInfo.FiscalName;
                uint number = closeInfo.Number;
                uint dailySalesReportNumber = closeInfo.DailySalesReportNumber;

                try
                {
                    // The copy context takes int values, so the uint receipt number is cast and
                    // the daily report number is passed as a nullable int.
                    var recordCopyContext = new RecordCopyContext
                    {
                        TicketNumber = (int)number,
                        DailySalesReportNumber = (int?)dailySalesReportNumber
                    };
                    await fiscalManager.PrintRecordCopy(fiscalName, recordCopyContext, cancellationToken)
                        .ConfigureAwait(true);
                }
                catch (Exception exception)
                {
                    const string message = "Nastala chyba pri tlači kópie dokladu.";
                    
                    // The failure is logged and shown as an error notification with the exception
                    // text. ConfigureAwait(false) is used here because nothing runs after it.
                    var notification = NotificationContext.CreateError(message, exception.Message);
                    logger.LogError(exception, message);
                    await Interactivity.NotificationAsync(notification).ConfigureAwait(false);
                }
            }
        }

        private bool CanPrintTicketCopy() => 
            Ticket is not null 
            && Ticket.IsClosed 
            && authManager.User.IsInRole(Roles.PrintRecordCopy);

        /// <summary>
        /// Refunds a closed ticket by creating a storno ticket with negative quantities. The storno
        /// is submitted here and then handed to CloseTicketView to be closed there.
        /// </summary>
        private async Task RefundTicket()
        {
            var context = new MessageBoxContext
            {
                Title = "Vrátenie dokladu",
                Button = MessageBoxButton.YesNo,
                Message = "Bude vytvorený nový doklad s mínusovými množstvami. "
                          + "Prajete si pokračovať k uzatvoreniu nového dokladu?",
                YesActionText = "Áno, pokračovať",
            };

            var result = await Interactivity.MessageBoxAsync(context).ConfigureAwait(true);
            if (result != MessageBoxResult.Yes)
                return;

            // The ticket is captured after the dialog, so the storno is built from whichever
            // ticket is shown once the user confirms.
            var ticket = Ticket;
            TicketCloseContext closeContext = null;
            var navParams = new NavigationParameters();
            var cancellationToken = CancellationToken.None;
            // CreateStornoTicket also returns, through the out parameter, the close context that
            // CloseTicketView needs to close the storno.
            var stornoTicket = ticket.CreateStornoTicket(out closeContext);

            try
            {
                // If the submit fails, the user sees an error and the method returns without
                // navigating, so the storno is never offered for closing.
                await stornoTicket.Submit(cancellationToken).ConfigureAwait(true);
            }
            catch (Exception exception)
            {
                const string message = "Nastala chyba pri tlači mínusového dokladu.";

                var notification = NotificationContext.CreateError(message, exception.Message);
                logger.LogError(exception, message);
                await Interactivity.NotificationAsync(notification).ConfigureAwait(true);
                return;
            }

            // Both the storno id and its close context travel to CloseTicketView.
            navParams.Add("ticketId", stornoTicket.Id);
            navParams.Add("ticketCloseContext", closeContext);

            NavigationService.RequestNavigate("CloseTicketView", navParams);
        }

        /// <summary>
        /// Requires a closed ticket and checks the user against the ReverseTicket and Root roles
        /// through IsInRoles.
        /// </summary>
        private bool CanRefundTicket() => 
            Ticket is not null
            && Ticket.IsClosed
            && authManager.User.IsInRoles(Roles.ReverseTicket, Roles.Root);
        
        /// <summary>
        /// Refunds a closed ticket and prepares a reopened copy for new payment. The steps run in a
        /// fixed order: both tickets are batch-updated, the storno is closed, the reopened ticket's
        /// orders are marked ToBeProcessed, and then CloseTicketView opens with the reopened
        /// ticket. Declining any retry prompt stops the sequence there, without navigation.
        /// </summary>
        private async Task RefundAndPayTicket()
        {
            var context = new MessageBoxContext
            {
                Title = "Zmena platby dokladu",
                Button = MessageBoxButton.YesNo,
                Message = "Bude vytvorený nový doklad s mínusovými množstvami a vytvorený nový, pripravený na uzatvorenie. " +
                          "Prajete si pokračovať?",
                YesActionText = "Áno, pokračovať",
            };

            var result = await Interactivity.MessageBoxAsync(context).ConfigureAwait(true);
            if (result != MessageBoxResult.Yes)
                return;

            var ticket = Ticket;
            // The reopened copy and the storno are both derived from the same closed ticket; only
            // the storno comes with a close context.
            var reOpenedTicket = ticket.CreateReOpened();
            var stornoTicket = ticket.CreateStornoTicket(out var closeContext);
            ITicketViewModel[] tickets = { reOpenedTicket, stornoTicket };
            var navParams = new NavigationParameters();
            var cancellationToken = CancellationToken.None;
            // Holds the busy indicator that is currently open. Each step sets it back to null
            // after EndActivity, so a catch block ends only an indicator that is still open.
            ActivityContext activity = null;

            try
            {
                activity = await Interactivity.ActivityAsync("Vytváram storno účet.")
                    .ConfigureAwait(true);
                // Both tickets go through one batch call with CreateDailySales. A failure here
                // ends the whole action with a notification, before anything is closed.
                await batchTicketUpdateService.Update(tickets, TicketsUpdateAction.CreateDailySales, cancellationToken)
                    .ConfigureAwait(true);
                activity.EndActivity();
                activity = null;
            }
            catch (Exception ex)
            {
                activity?.EndActivity();
                activity = null;

                const string notificationTitle = "Vytvorenie storno účtu zlyhalo.";
                logger.LogError(ex, notificationTitle);

                var notificationContext = new NotificationContext 
                {
                    Title = notificationTitle, 
                    Content = ex.Message
                };
                await Interactivity.NotificationAsync(notificationContext).ConfigureAwait(true);
                return;
            }

            // Retry loop for closing the storno. repeat is cleared on each pass and set again only
            // when the user chooses to retry after a failure.
            bool repeat;
            do
            {
                repeat = false;
                try
                {
                    activity = await Interactivity.ActivityAsync("Storno účet sa uzatvára.")
                        .ConfigureAwait(true);
                    // Orders are marked as ToBeProcessed before closing. The close itself is
                    // started only after that succeeds, and it is awaited, so a failed close
                    // is caught by this try block.
                    await stornoTicket.SetOrdersStatus(OrderStatus.ToBeProcessed, cancellationToken)
                        .ConfigureAwait(true);
                    // Runs only after the orders status update succeeds; either step failing leads
                    // to the same retry prompt.
                    await stornoTicket.Close(closeContext, cancellationToken)
                        .ConfigureAwait(true);
                    activity.EndActivity();
                    activity = null;
                }
                catch (Exception ex)
                {
                    activity?.EndActivity();
                    activity = null;

                    const string notificationTitle = "Storno účet sa nepodarilo uzavrieť.";
                    logger.LogError(ex, notificationTitle);

                    var notificationContext = new MessageBoxContext 
                    {
                        Title = notificationTitle,
                        Message = "Prajete si akciu zopakovať?",
                        YesActionText = "Zopakovať",
                        Button = MessageBoxButton.YesNo
                    };
                    
                    var repeatResult = await Interactivity.MessageBoxAsync(notificationContext).ConfigureAwait(true);
                    if (repeatResult != MessageBoxResult.Yes)
                        return;

                    repeat = true;
                }
            } while (repeat);

            // Same retry pattern for the reopened ticket, which runs only after the storno has
            // closed successfully.
            do
            {
                repeat = false;
                try
                {
                    activity = await Interactivity.ActivityAsync("Spracúvajú sa objednávky pre nový účet.")
                        .ConfigureAwait(true);
                    await reOpenedTicket.SetOrdersStatus(OrderStatus.ToBeProcessed, cancellationToken).ConfigureAwait(true);
                    activity.EndActivity();
                    activity = null;
                }
                catch (Exception ex)
                {
                    activity?.EndActivity();
                    activity = null;

                    const string notificationTitle = "Zlyhalo nastavenie stavu objednávok nového účtu.";
                    logger.LogError(ex, notificationTitle);

                    var messageBox = new MessageBoxContext
                    {
                        Title = notificationTitle,
                        Message = "Prajete si akciu zopakovať?",
                        YesActionText = "Zopakovať",
                        Button = MessageBoxButton.YesNo
                    };

                    var repeatResult = await Interactivity.MessageBoxAsync(messageBox).ConfigureAwait(true);
                    if (repeatResult != MessageBoxResult.Yes)
                        return;

                    repeat = true;
                }
            } while (repeat);

            // Only the reopened ticket's id is passed; unlike RefundTicket, no close context is
            // sent.
            navParams.Add("ticketId", reOpenedTicket.Id);
            NavigationService.RequestNavigate("CloseTicketView", navParams);
        }
        
        private bool CanRefundAndPayTicket() => 
            Ticket is not null 
            && Ticket.IsClosed 
            && authManager.User.IsInRoles(Roles.Root, Roles.ReverseTicket);
        
        /// <summary>
        /// Returns to a list view through the extended journal. The cast throws
        /// InvalidCastException if the region uses another journal type.
        /// </summary>
        private void GoBack()
        {
            var navigationJournal = (RegionNavigationJournalEx)navigationService.Journal;
            // The device's LogoutAfterSaleExit setting is read here, when the user leaves.
            enableAutoLogout = authManager.User.Identity.GetDevice().Settings.LogoutAfterSaleExit;

            // In automatic sale mode the journal goes back to the first of HomeView, TicketsView
            // or ClosedTicketsView. Otherwise it goes back to the first historical record of
            // TicketsView or ClosedTicketsView.
            bool journalUpdated = isInAutomaticSaleMode 
                ? navigationJournal.GoBackToFirstOf(new[] { "HomeView", "TicketsView", "ClosedTicketsView" })
                : navigationJournal.GoBackToFirstHistoricalRecordOf(new[] { "TicketsView", "ClosedTicketsView" });
                
            // When neither journal method reports an update, TicketsView is requested directly as
            // a fallback.
            if (!journalUpdated)
                navigationJournal.NavigationTarget.RequestNavigate("TicketsView");
        }

        /// <summary>
        /// Needs an authenticated user, a stored navigation service, and a ticket that is not in
        /// the middle of closing.
        /// </summary>
        private bool CanGoBack() =>
            authManager.User.Identity.IsAuthenticated
            && NavigationService is not null
            && Ticket is not null
            && Ticket.IsClosing is false;

        /// <summary>
        /// Opens CloseTicketView for the current ticket. The current journal entry's parameters are
        /// carried over, and only TicketId is replaced.
        /// </summary>
        private void GoToCloseTicket()
        {
            var ticket = Ticket;
            var navigationService = this.navigationService;
            // The current entry's parameters are read before the ticket null check, so a missing
            // journal entry fails first.
            var navParams = navigationService.Journal.CurrentEntry.Parameters;
            if (ticket is null)
                throw new InvalidOperationException("Ticket is not set.");
            
            // Parameters such as automaticSaleMode that this view received are passed through to
            // the close view unchanged.
            var closeTicketParams = new CloseTicketNavigationParameters(navParams) {TicketId = ticket.Id};
            navigationService.NavigateToCloseTicket(closeTicketParams);
        }

        /// <summary>
        /// Needs a ticket that is open, has items, and a user with the GoToCloseTicket role.
        /// </summary>
        private bool CanGoToCloseTicket() =>
            Ticket is not null
            && Ticket.IsClosed is false
            && Ticket.IsEmpty is false
            && authManager.User.IsInRole(Roles.GoToCloseTicket);

        /// <summary>
        /// Opens SplitView with the ticket id and the sale-mode flag. Through the command the flag
        /// is always false, because CanGoToSplitTicket refuses automatic sale mode.
        /// </summary>
        private void GoToSplitTicket()
        {
            var ticket = Ticket;
            if (ticket is null)
                throw new InvalidOperationException("Ticket is not set.");

            var ticketId = ticket.Id;
            var navParams = new NavigationParameters();
            var autoSaleMode = isInAutomaticSaleMode;
            navParams.Add("ticketId", ticketId);
            navParams.Add("automaticSaleMode", autoSaleMode);
            navigationService.RequestNavigate("SplitView", navParams);
        }

        /// <summary>
        /// Needs a ticket that is editable and has items, a user allowed to add to or create item
        /// groups, and manual sale mode.
        /// </summary>
        private bool CanGoToSplitTicket() =>
            Ticket is not null
            && Ticket.IsEmpty is false
            && Ticket.IsReadOnly is false
            && authManager.User.IsInAnyRole(Roles.AddTicketItemToExistingGroup, Roles.CreateTicketItemGroup)
            && isInAutomaticSaleMode is false;

        /// <summary>
        /// CanGoToCustomerDetail has already checked that the customer and its card id exist, so
        /// the chain here is not null-checked.
        /// </summary>
        private void GoToCustomerDetail()
        {
            var navParams = new NavigationParameters();
            navParams.Add("cardId", Ticket.GetUnderlyingModel().Customer.CardId);
            navigationService.RequestNavigate("CustomerDetailView", navParams);
        }

        /// <summary>
        /// A missing ticket, customer or card id makes the chain null, which disables the command.
        /// </summary>
        private bool CanGoToCustomerDetail() =>
            Ticket?.GetUnderlyingModel().Customer?.CardId is not null;

        #endregion Command handlers

        #region Navigation logic

        /// <summary>
        /// Accepts the navigation when a ticketId parameter is present. Without one, it accepts
        /// when an automaticSaleMode key exists; only the key's presence is checked here, not its
        /// value.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            string ticketId = (string)navigationContext.Parameters["ticketId"];
            bool isAutomaticSaleMode = false;

            if (ticketId is null)
                isAutomaticSaleMode = navigationContext.Parameters.ContainsKey("automaticSaleMode");
            
            return ticketId is not null 
                || isAutomaticSaleMode;
        }

        /// <summary>
        /// Loads the ticket asynchronously. base.NavigateTo and the continuation run only in the
        /// success continuation, after SaleEnteredEvent is published with the loaded model. A
        /// failed load only shows a notification.
        /// </summary>
        public override void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            var mainThreadSchedudler = TaskScheduler.FromCurrentSynchronizationContext();
            NavigateToAsync(navigationContext, CancellationToken.None)
                .OnError(HandleNavigationError)
                .OnSuccess(() =>
                {
                    eventAggregator.GetEvent<SaleEnteredEvent>().Publish(Ticket.GetUnderlyingModel());
                    base.NavigateTo(navigationContext, continuationCallback);
                });
        }

        /// <summary>
        /// The order matters. The navigation service is stored first. UserChanged is then
        /// subscribed, and the current user is applied at once, so device settings and command
        /// states are current before the ticket arrives. The ticket is loaded last and assigned
        /// through Ticket.
        /// </summary>
        private async Task NavigateToAsync(NavigationContext navigationContext, CancellationToken cancellationToken)
        {
            NavigationService = navigationContext.NavigationService;
            var user = authManager.User;
            // Each NavigateTo adds this handler, and NavigateFrom removes it.
            authManager.UserChanged += AuthManager_UserContextChanged;
            OnUserContextChanged(user);
            // Read with GetAsOrDefault, and replaced on every visit.
            isInAutomaticSaleMode = navigationContext.Parameters.GetAsOrDefault<bool>("automaticSaleMode");
            string ticketId = (string)navigationContext.Parameters["ticketId"];
            // A ticket id is required here, even though IsNavigationTarget may accept a navigation
            // that has none.
            if (ticketId is null)
                throw new InvalidOperationException("TicketId parameter is required in sale view model, when automatic sale mode is not active.");

            Ticket ticketModel;
            try
            {
                ticketModel = await ticketManager.GetAsync(ticketId, cancellationToken)
                    .ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                // The load failure is logged and rethrown wrapped, so it reaches
                // HandleNavigationError through the OnError continuation.
                const string message = "Účet sa nepodarilo načítať";
                logger.LogError(ex, message);
                throw new InvalidOperationException(message, ex);
            }

            // The cache is keyed by ticket id, so returning to the same ticket can give back the
            // view model created on an earlier visit.
            var ticket = ticketViewModelCache.GetOrCreate(ticketId, ticketModel);
            Ticket = ticket;
        }

        /// <summary>
        /// Shows the failure without awaiting the notification and returns true to the OnError
        /// continuation.
        /// </summary>
        private bool HandleNavigationError(Exception ex)
        {
            var context = NotificationContext.CreateError(GeneralMessages.NavigationFailed, ex.Message);
            _ = Interactivity.NotificationAsync(context);
            return true;
        }

        public override void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            // Clearing Ticket runs OnTicketChanged, which detaches every handler from the ticket
            // that was shown.
            Ticket = null;
            continuationCallback();
            // The user-change handler is removed only after the continuation has run.
            authManager.UserChanged -= AuthManager_UserContextChanged;
        }

        /// <summary>
        /// Decides whether leaving is allowed. An empty ticket in automatic sale mode that is
        /// heading to HomeView is removed; any other ticket is submitted. Success continues the
        /// navigation through OnSubmitTicket. A failed submit refuses it, and a failed removal lets
        /// the user decide.
        /// </summary>
        public override void ConfirmAsyncNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            Task task;
            var ticket = Ticket;
            var cancellationToken = CancellationToken.None;

            var navigationService = navigationContext.NavigationService;
            TaskScheduler.FromCurrentSynchronizationContext();
            void CallContinuationCallback(bool canContinue) => continuationCallback(canContinue);

            // The target is compared with the exact OriginalString "HomeView", so any other form
            // of that URI takes the submit path.
            if(isInAutomaticSaleMode && ticket.IsEmpty && navigationContext.Uri.OriginalString == "HomeView")
            {
                task = ticket.Remove(cancellationToken);
                _ = task.OnError(ex => HandleAutomaticTicketRemoveError(ex, CallContinuationCallback));
            }
            else
            {
                task = SubmitTicket(ticket, cancellationToken);
                _ = task.OnError(ex => HandleSubmitTicketError(ex, CallContinuationCallback));
            }
            
            // The success continuation is attached to whichever task the branch produced, so both
            // paths confirm navigation the same way.
            _ = task.OnSuccess(t => OnSubmitTicket(navigationContext, CallContinuationCallback));
        }

        /// <summary>
        /// Publishes NavigationConfirmedEvent with this view model and the navigation context
        /// before letting the navigation continue.
        /// </summary>
        private void OnSubmitTicket(
            NavigationContext navigationContext,
            Action<bool> continuationCallback)
        {
            const bool canContinue = true;
            var confirmedContext = new NavigationConfirmedEventContext(this, navigationContext);
            eventAggregator.GetEvent<NavigationConfirmedEvent>().Publish(confirmedContext);
            continuationCallback(canContinue);
        }

        /// <summary>
        /// Refuses the navigation before logging the error, so the user stays on the ticket.
        /// </summary>
        private bool HandleSubmitTicketError(Exception ex, Action<bool> continuationCallback)
        {
            continuationCallback(false);
            logger.LogError(ex, "Submit ticket failed.");
            return true;
        }

        /// <summary>
        /// Submits and processes orders only when CanSubmit allows it. Otherwise the task completes
        /// at once and navigation goes ahead.
        /// </summary>
        private async Task SubmitTicket(
            ITicketViewModel ticket,
            CancellationToken cancellationToken)
        {
            if (ticket.CanSubmit())
            {
                try
                {
                    await ticket.Submit(cancellationToken).ConfigureAwait(true);
                    // Passes false here, where ProcessOrders passes true.
                    await ticket.ProcessOrders(cancellationToken, false).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    // A failure in either the submit or the order processing shows the
                    // process-orders-failed toast. It is then rethrown so the caller refuses the
                    // navigation.
                    HandleProcessOrdersError(ticket, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Logs the failure and leaves the decision to the user; the confirmation's Confirmed value
        /// goes straight to the navigation continuation.
        /// </summary>
        private bool HandleAutomaticTicketRemoveError(
            Exception ex,
            Action<bool> continuationCallback)
        {
            var context = new ConfirmationContext
            {
                Content = "Účet sa nepodarilo odstrániť. Prajete si pokračovať?",
                OkActionText = "Áno",
                CancelActionText = "Nie",
                Callback = c => continuationCallback(c.Confirmed)
            };

            logger.LogError(ex, "Automatic ticket removal failed.");
            _ = Interactivity.ConfirmationAsync(context);
            return true;
        }

        /// <summary>
        /// Unwraps the view model to its model and delegates to the model overload; a null ticket
        /// throws.
        /// </summary>
        private bool HandleProcessOrdersError(ITicketViewModel ticket, Exception ex)
        {
            if (ticket is null)
                throw new ArgumentNullException(nameof(ticket));

            var underlyingTicket = ticket.GetUnderlyingModel();
            return HandleProcessOrdersError(underlyingTicket, ex);
        }

        /// <summary>
        /// Shows a three-second toast naming the ticket, logs the same message, and returns true.
        /// </summary>
        private bool HandleProcessOrdersError(Ticket ticket, Exception ex)
        {
            string message = GeneralMessages.ProcessOrdersFailedFormat.FormatWith(ticket.Name);
            _ = Interactivity.ToastAsync(message, TimeDuration.ThreeSeconds);
            logger.LogError(ex, message);

            return true;
        }

        /// <summary>
        /// Refreshes the commands whose can-execute state depends on the ticket's editability,
        /// contents or navigation state. The copy, refund, process-orders and drawer commands are
        /// refreshed elsewhere.
        /// </summary>
        private void RaiseNavigationCommandsCanExecuteChanged()
        {
            TicketNameCommand.RaiseCanExecuteChanged();
            TicketDiscountCommand.RaiseCanExecuteChanged();
            GoBackCommand.RaiseCanExecuteChanged();
            GoToCloseTicketCommand.RaiseCanExecuteChanged();
            GoToSplitTicketCommand.RaiseCanExecuteChanged();
            CustomerDetailCommand.RaiseCanExecuteChanged();
        }

        #endregion Navigation logic

        #region Overrides

        protected override void OnIsActiveChanged(bool isActive)
        {
            base.OnIsActiveChanged(isActive);
        }

        /// <summary>
        /// Moves each handler from the old ticket to the new one. Either side may be null, for
        /// example on the first navigation or when NavigateFrom clears the ticket.
        /// </summary>
        private void OnTicketChanged(
            ITicketViewModel oldValue,
            ITicketViewModel newValue)
        {
            if (oldValue is not null)
            {
                oldValue.IsClosedChanged -= TicketIsClosedChanged;
                oldValue.IsRemovedChanged -= TicketIsRemovedChanged;
                oldValue.CloseStatusChanged -= TicketCloseStatusChanged;
                oldValue.IsUpdateAvailableChanged -= TicketUpdateAvailable;
                oldValue.UpdateStatusChanged -= TicketUpdateStatusChanged;
                ((INotifyPropertyChanged)oldValue).PropertyChanged -= Ticket_PropertyChanged;
                oldValue.ItemsChanged -= Ticket_ItemsChanged;
            }

            if (newValue is not null)
            {
                newValue.IsClosedChanged += TicketIsClosedChanged;
                newValue.IsRemovedChanged += TicketIsRemovedChanged;
                newValue.CloseStatusChanged += TicketCloseStatusChanged;
                newValue.IsUpdateAvailableChanged += TicketUpdateAvailable;
                newValue.UpdateStatusChanged += TicketUpdateStatusChanged;
                ((INotifyPropertyChanged)newValue).PropertyChanged += Ticket_PropertyChanged;
                newValue.ItemsChanged += Ticket_ItemsChanged;
            }
        }

        private void TicketUpdateStatusChanged(
            object sender,
            ResourceUpdateStatusEventArgs e)
        {
        }

        /// <summary>
        /// Shows a removal toast only in manual sale mode. In automatic mode, the empty ticket that
        /// ConfirmAsyncNavigationRequest removes produces no toast.
        /// </summary>
        private void TicketIsRemovedChanged(
            object sender,
            EventArgs e)
        {
            var ticket = (ITicketViewModel)sender;
            if (ticket.IsRemoved && isInAutomaticSaleMode is false)
            {
                var message = GeneralMessages.TicketRemovedFormat.FormatWith(ticket.Name);
                _ = Interactivity.ToastAsync(message, TimeDuration.ThreeSeconds);
            }
        }

        /// <summary>
        /// Raised on each change of the closed state, but a toast appears only when the ticket has
        /// become closed.
        /// </summary>
        private void TicketIsClosedChanged(
            object sender,
            EventArgs e)
        {
            var ticket = (ITicketViewModel)sender;
            if (ticket.IsClosed)
            {
                var message = GeneralMessages.TicketIsClosedFormat.FormatWith(ticket.Name);
                _ = Interactivity.ToastAsync(message, TimeDuration.ThreeSeconds);
            }
        }

        /// <summary>
        /// When a change made elsewhere is available for the open ticket, its merge conflicts are
        /// resolved at once. Failures are logged and toasted and are not rethrown from the event
        /// handler.
        /// </summary>
        private void TicketUpdateAvailable(object sender, EventArgs e)
        {
            var ticket = (ITicketViewModel)sender;
            if (ticket.IsUpdateAvailable)
            {
                try
                {
                    var conflictResolver = ticket.SolveMergeConflicts();
                    conflictResolver.Resolve();
                }
                catch (Exception ex)
                {
                    const string message = "Nastala chyba pri aplikovaní externých zmien z inej pokladnice do aktuálne upravovaného účtu.";
                    logger.LogError(ex, message);
                    _ = Interactivity.ToastAsync(message, TimeDuration.ThreeSeconds);
                }
            }
        }

        #endregion Overrides

        #region Menu actions

        /// <summary>
        /// Builds the ticket item for a selected PLU. The ticket's purchase type is read before the
        /// first await, the PLU factory runs on the thread pool, and the rest of the method uses no
        /// UI state.
        /// </summary>
        private async Task<TicketItem> CreateTicketItem(
            PluSelectedEventArgs args,
            CancellationToken cancellationToken)
        {
            if (args is null)
                throw new ArgumentNullException(nameof(args));

            var purchaseType = Ticket.PurchaseType;
            var plu = args.Plu;
#pragma warning disable CA1849 // Call async methods when in an async method
            var pluItem = await Task.Run(() => ticketItemPluFactory.CreateAsync(plu, purchaseType, cancellationToken)).ConfigureAwait(false);
#pragma warning restore CA1849 // Call async methods when in an async method

            // A missing quantity defaults to one in the PLU's unit; for example, a selection with
            // no quantity for a PLU sold per kilogram becomes 1 of that unit. The price comes from
            // the PLU's retail price, with no discount.
            var quantity = new Quantity(args.Quantity ?? 1, plu.Unit);
            var ticketItem = new TicketItem(pluItem)
            {
                Quantity = quantity,
                UnitPriceBrutto = plu.RetailPrice,
                DiscountRate = 0
            };

            return ticketItem;
        }

        /// <summary>
        /// Events published by the aggregator may come from any thread, so handling is moved onto
        /// the UI thread.
        /// </summary>
        private void InvokeOnPluSelectedOnUI(PluSelectedEventArgs args) => DispatcherHelper.InvokeOnUI(
            () => OnPluSelected(args));

        /// <summary>
        /// Handles a PLU selection as an async void event handler. Everything after the guards sits
        /// inside a try, so failures become a notification instead of escaping.
        /// </summary>
        private async void OnPluSelected(PluSelectedEventArgs args)
        {
            if (args is null)
                throw new ArgumentNullException(nameof(args));

            // Selections are ignored while the view is inactive or frozen, and also when there is
            // no editable ticket.
            if (IsActive is false || IsFrozen)
                return;

            var ticket = Ticket;
            if (ticket is null || ticket.IsReadOnly)
                return;

            TicketItemConfirmation context;
            TicketItemConfirmation.TicketItemActionHint hint;

            try
            {
                var cancellationToken = CancellationToken.None;
                var ticketItem = await CreateTicketItem(args, cancellationToken).ConfigureAwait(true);
                var ticketItemViewModel = ticketItemViewModelFactory.Create(ticketItem);

                // The decision is made before the credit check, but a credit PLU always goes to
                // the credit dialog whatever the decision says.
                bool didNeedToBeConfirmed = GetWhetherTicketItemAddingDialogNeedsToBeRaised(ticketItem, args, out hint);
                // A credit item is confirmed for the ticket's customer card in the credit dialog,
                // which edits the item in place, instead of in the item dialog.
                if (ticketItem.Plu.Type == PluType.CreditKredit)
                {
                    var creditConfirmation = new CreditTicketItemConfirmation
                    {
                        Title = "Kredit na zákaznícku kartu",
                        TicketItem = ticketItemViewModel,
                        CustomerCardId = ticket.GetUnderlyingModel().Customer?.CardId
                    };

                    await CreditTicketItemDialogRequest.RaiseAsync(creditConfirmation).ConfigureAwait(true);
                    if (creditConfirmation.Confirmed is false)
                        return;
                }
                else if (didNeedToBeConfirmed)
                {
                    context = new TicketItemConfirmation
                    {
                        Title = "Pridať položku na účet",
                        Hint = hint,
                        TicketItem = ticketItemViewModel
                    };

                    // TaskifyCallbackMethod turns the callback-based EditTicketItem into an
                    // awaitable. The item the dialog returns replaces the one built here.
                    var confirmation = await TaskHelper.TaskifyCallbackMethod<TicketItemConfirmation>(
                            c => ticket.EditTicketItem(context, c))
                        .ConfigureAwait(true);
                    if (confirmation.Confirmed is false)
                        return;

                    ticketItemViewModel = confirmation.TicketItem;
                }

                // The main item is added before any packaging item, so a later packaging failure
                // leaves the main item on the ticket.
                MergeOrAddTicketItem(ticketItemViewModel);

                var plu = args.Plu;
                // A packaging item is added only when the PLU asks for it on sale and names a
                // package PLU. Its quantity is the amount of the ticketItem created above.
                if (plu.Packaging is { } packaging && packaging.UsePackagePluOnSale)
                {
                    if (packaging.PackagePluId is { } packagePluId)
                    {
                        try
                        {
                            var packagingTicketItem = await ticketItemPluFactory.CreatePackagingTicketItemAsync(
                                packagePluId, ticket.PurchaseType, ticketItem.Quantity.Amount, cancellationToken)
                                .ConfigureAwait(true);
                            var packagingTicketItemViewModel = ticketItemViewModelFactory.Create(packagingTicketItem);
                            MergeOrAddTicketItem(packagingTicketItemViewModel);
                        }
                        catch (Exception ex)
                        {
                            // The failure is wrapped with its own message and reaches the outer
                            // catch, which shows the adding-failed notification.
                            throw new InvalidOperationException("Nepodarilo sa vytvoriť položku obalu k zvolenému tovaru.", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var notificationContext = NotificationContext.CreateError(GeneralMessages.TicketItemAddingFailed, ex);
                _ = await Interactivity.NotificationAsync(notificationContext).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Decides whether the add dialog is needed, checking rules in order. An invalid item
        /// always needs it. A zero price with opened prices on and a non-fixed PLU needs it,
        /// hinting Price when a quantity was given. Otherwise a given quantity is checked against
        /// the device maximum, and with no quantity the configured show mode decides.
        /// </summary>
        private bool GetWhetherTicketItemAddingDialogNeedsToBeRaised(
            TicketItem ticketItem, PluSelectedEventArgs args, out TicketItemConfirmation.TicketItemActionHint hint)
        {
            if (ticketItem is null)
                throw new ArgumentNullException(nameof(ticketItem));

            if (args is null)
                throw new ArgumentNullException(nameof(args));

            var wasQuantitySpecifiedOnRequest = args.Quantity.HasValue;
            // Quantity is the hint for every result except the opened-price case below.
            hint = TicketItemConfirmation.TicketItemActionHint.Quantity;

            if (ticketItem.IsValid is false)
                return true;
            
            // Example: a zero-priced, non-fixed PLU selected with quantity 3 while opened prices
            // are on returns true with the Price hint. The same selection without a quantity
            // returns true with the Quantity hint.
            if ((ticketItem.UnitPriceBrutto.Amount == 0)
                && openedPricesByDeviceSettings
                && ticketItem.Plu.IsPriceFixed is false)
            {
                if (wasQuantitySpecifiedOnRequest)
                    hint = TicketItemConfirmation.TicketItemActionHint.Price;

                return true;
            }

            if (wasQuantitySpecifiedOnRequest)
            {
                // A device maximum of 0 means no limit. Example: with a maximum of 10, quantity 12
                // raises the dialog and quantity 5 does not; with 0, no quantity raises it.
                var deviceMaxQuantity = authManager.User.Identity.Device.Settings.MaxQuantity;
                bool quantityViolatesMaxQuantityConstraint = deviceMaxQuantity != 0 && args.Quantity.Value > deviceMaxQuantity;
                return quantityViolatesMaxQuantityConstraint;
            }
            
            // Reached only when no quantity came with the selection; any other enum value throws.
            switch (ticketItemConfirmationDialogShowMode)
            {
                case TicketItemConfirmationDialogShowMode.Always:
                    return true;
                case TicketItemConfirmationDialogShowMode.Never:
                    return false;
                case TicketItemConfirmationDialogShowMode.OnSplittablePlus:
                    return ticketItem.Plu.IsSplittable;
                default:
                    throw new InvalidOperationException("Unsupported ticket item confirmation dialog show mode.");
            }
        }

        /// <summary>
        /// Ticket is checked again because awaits in OnPluSelected may have let the ticket change
        /// or become read-only in the meantime. In that case the item is silently dropped.
        /// </summary>
        private void MergeOrAddTicketItem(ITicketItemViewModel ticketItemViewModel)
        {
            if (ticketItemViewModel is null)
                throw new ArgumentNullException(nameof(ticketItemViewModel));

            var ticket = Ticket;
            if (ticket is null || ticket.IsReadOnly)
                return;

            // When merging, MergeOrAdd receives the device maximum quantity loaded in
            // OnUserContextChanged.
            if (mergeTicketItems)
                ticket.Items.MergeOrAdd(ticketItemViewModel, maxQuantity);
            else
                ticket.Items.Add(ticketItemViewModel);

            // The added-item event is published with the item's model on both the merge path and
            // the add path.
            RaiseTicketItemAddedEvent(ticketItemViewModel.GetUnderlyingModel(), ticket.GetUnderlyingModel());
        }

        private void RaiseTicketItemAddedEvent(TicketItem ticketItem, Ticket ticket)
        {
            var eventContext = new TicketItemAddedEventArgs(ticketItem, ticket);
            eventAggregator.GetEvent<TicketItemAddedEvent>().Publish(eventContext);
        }

        /// <summary>
        /// Registers F12 as a shortcut for going to close the ticket, in the sale input binding
        /// area, grouped under the Sale name.
        /// </summary>
        private void RegisterMenuActions()
        {
            const string inputBindingGroupName = nameof(Sale);

            var area = inputBindingManager.GetArea("SaleInputBindingArea");
            area.InputBindings.Add(new GroupedInputBinding(GoToCloseTicketCommand, Key.F12, ModifierKeys.None, inputBindingGroupName));
        }
        #endregion Menu actions

        /// <summary>
        /// Any change to the item collection can change IsEmpty, on which the close and split
        /// commands depend.
        /// </summary>
        private void Ticket_ItemsChanged(object sender, EventArgs e)
        {
            RaiseNavigationCommandsCanExecuteChanged();
        }

        /// <summary>
        /// Refreshes the navigation commands only for the ticket properties that their can-execute
        /// methods read.
        /// </summary>
        private void Ticket_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Ticket.IsEmpty):
                case nameof(Ticket.IsClosed):
                case nameof(Ticket.IsClosing):
                case nameof(Ticket.Items):
                    RaiseNavigationCommandsCanExecuteChanged();
                    GoBackCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        /// <summary>
        /// A change in close status can enable or disable the copy and refund commands, which need
        /// a closed ticket, as well as the navigation commands.
        /// </summary>
        private void TicketCloseStatusChanged(object sender, TicketCloseStatusChangedEventArgs e)
        {
            TicketCopyCommand.RaiseCanExecuteChanged();
            RefundTicketCommand.RaiseCanExecuteChanged();
            RefundAndPayTicketCommand.RaiseCanExecuteChanged();
            RaiseNavigationCommandsCanExecuteChanged();
        }

        /// <summary>
        /// UserChanged may be raised off the UI thread, so the update is queued onto the UI thread
        /// without waiting for it.
        /// </summary>
        private void AuthManager_UserContextChanged(Principal user)
        {
            DispatcherHelper.BeginInvokeOnUI(
                () => OnUserContextChanged(user));
        }

        /// <summary>
        /// Refreshes every role-dependent command. Device settings are copied only for an
        /// authenticated identity; for anyone else, the previous values stay in place.
        /// </summary>
        private void OnUserContextChanged(Principal user)
        {
            if (user is null)
                throw new ArgumentNullException(nameof(user));

            RaiseNavigationCommandsCanExecuteChanged();
            TicketCopyCommand.RaiseCanExecuteChanged();
            RefundTicketCommand.RaiseCanExecuteChanged();
            RefundAndPayTicketCommand.RaiseCanExecuteChanged();
            ProcessOrdersCommand.RaiseCanExecuteChanged();
            OpenDrawerCommand.RaiseCanExecuteChanged();

            var identity = user.Identity;
            if (identity.IsAuthenticated)
            {
                CashRegisterReadOnlyDeviceSettings settings = identity.GetDevice().Settings;
                mergeTicketItems = settings.MergeTicketItems;
                // The device maximum used for merging; 0 means no limit.
                maxQuantity = settings.MaxQuantity;
                openedPricesByDeviceSettings = settings.OpenedPrices;
            }
        }

        /// <summary>
        /// When Ticket changes, every ticket-dependent command is refreshed, including the copy,
        /// refund and process-orders commands that RaiseNavigationCommandsCanExecuteChanged leaves
        /// out.
        /// </summary>
        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            switch (propertyName)
            {
                case nameof(Ticket):
                    GoBackCommand.RaiseCanExecuteChanged();
                    RaiseNavigationCommandsCanExecuteChanged();
                    TicketCopyCommand.RaiseCanExecuteChanged();
                    RefundTicketCommand.RaiseCanExecuteChanged();
                    RefundAndPayTicketCommand.RaiseCanExecuteChanged();
                    ProcessOrdersCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        /// <summary>
        /// Holds back application closing while this view is active and its ticket is new or dirty
        /// and can be submitted, and asks whether to save. The answer is handled in
        /// OnApplicationClosingConfirmationResult.
        /// </summary>
        private void OnPreviewApplicationClosing(PreviewApplicationClosingContext context)
        {
            void CallMessageBoxServiceCallback(MessageBoxResult result) => OnApplicationClosingConfirmationResult(context, result);

            var ticket = Ticket;
            // Example: an active view with a dirty ticket that CanSubmit accepts sets Cancel to
            // true and shows the prompt; a clean existing ticket leaves Cancel false, and closing
            // continues.
            var isTicketAbleToBeSave = ticket is not null && (ticket.IsNew || ticket.IsDirty) && ticket.CanSubmit();
            bool canClose = IsActive is true && isTicketAbleToBeSave is true;
            // Cancel is set to the same value that decides whether the prompt is shown.
            context.Cancel = canClose;

            if (canClose)
            {
                var messageBoxContext = new MessageBoxContext
                {
                    Title = "Uložiť zmeny?",
                    Message = "Prajete si uložiť rozpracovaný účet?",
                    Button = MessageBoxButton.YesNoCancel,
                    Callback = CallMessageBoxServiceCallback,
                    YesActionText = "Uložiť",
                    NoActionText = "Zahodiť zmeny"
                };
                _ = Interactivity.MessageBoxAsync(messageBoxContext);
            }
        }

        /// <summary>
        /// Yes submits the ticket and closes once the submit task completes, with submit failures
        /// going only to the log. No closes at once. Any other answer, such as Cancel, leaves the
        /// application open.
        /// </summary>
        private void OnApplicationClosingConfirmationResult(PreviewApplicationClosingContext context, MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.Yes:
                    _ = Ticket.Submit()
                        .OnError(HandleTicketSubmitError)
                        .OnCompleted(context.Close);
                    break;
                case MessageBoxResult.No:
                    context.Close();
                    break;
            }
        }

        /// <summary>
        /// Logs a failed submit during closing and returns true; the application still closes
        /// through the completion continuation.
        /// </summary>
        private bool HandleTicketSubmitError(Exception ex)
        {
            logger.LogError(ex, "Ticket submitting on app closing failed.");
            return true;
        }
    }
}
