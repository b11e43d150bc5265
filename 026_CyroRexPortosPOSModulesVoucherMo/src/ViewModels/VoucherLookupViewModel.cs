/*
 * Drives the voucher lookup screen. It listens for sale and ticket-closed events to track the open
 * ticket. It finds a voucher by the code in Search and then activates it or applies its discount
 * to that ticket, navigating back afterward. When a ticket closes on this device, it also
 * activates or deactivates on the server every voucher sold on it. Command availability is
 * refreshed centrally in OnPropertyChanged, and the navigation journal is held only between
 * NavigateTo and NavigateFrom.
 */
using Microsoft.Extensions.Logging;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.VoucherModule.Models;
using CyroRex.Portos.POS.Modules.VoucherModule.Services;
using CyroRex.Threading.Tasks.Extensions;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.VoucherModule.ViewModels
{
    /// <inheritdoc cref="IVoucherLookupViewModel"/>
    /// <seealso cref="ViewModelBase" />
    /// <seealso cref="IAsyncNavigationAware" />
    public class VoucherLookupViewModel : ViewModelBase, IAsyncNavigationAware, IVoucherLookupViewModel
    {
        #region Fields

        private readonly ILogger logger;
        private readonly IRegionManager regionManager;
        private readonly IInteractionService interactionService;
        private readonly IVoucherService voucherService;
        private readonly IVatManager vats;
        private readonly ITicketManager ticketManager;
        private readonly IAuthManager authManager;
        /// <summary>
        /// The VAT category taken from module settings; GetVoucherVatAsync looks up the VAT rate
        /// with this category.
        /// </summary>
        private readonly int voucherVatCategory;
        /// <summary>
        /// The user name from module settings, sent with every find, activate and deactivate call
        /// to the voucher service.
        /// </summary>
        private readonly string voucherUserName;

        private readonly DelegateCommand goBackCommand;
        private readonly AsyncDelegateCommand findVoucherCommand;
        private readonly AsyncDelegateCommand applyVoucherCommand;
        private readonly AsyncDelegateCommand activateVoucherCommand;
        private readonly DelegateCommand clearVoucherCommand;
        private readonly DelegateCommand widgetCommand;

        private string search;
        private Voucher voucher;
        private Ticket currentTicket;
        /// <summary>
        /// Holds the VAT found by the first successful lookup and is reused for the life of this
        /// instance, which the module registers as a container singleton.
        /// </summary>
        private Vat cachedVat;
        /// <summary>
        /// Set only while this view is active, so GoBack and CanGoBack depend on navigation having
        /// reached NavigateTo.
        /// </summary>
        private IRegionNavigationJournal navigationJournal;

        #endregion

        #region Constructors
#pragma warning disable S107 // Methods should not have too many parameters
        /// <summary>
        /// Initializes a new instance of the <see cref="VoucherLookupViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="loggerFactory">The logger factory.</param>
        /// <param name="regionManager">The region manager.</param>
        /// <param name="interactionService">The interaction service.</param>
        /// <param name="voucherService">The voucher service.</param>
        /// <param name="moduleSettings">The module settings.</param>
        /// <param name="vats">The VAT manager.</param>
        /// <param name="ticketManager">The ticket manager.</param>
        /// <param name="authManager">The authentication manager.</param>
        public VoucherLookupViewModel(
            IEventAggregator eventAggregator,
            ILoggerFactory loggerFactory,
            IRegionManager regionManager,
            IInteractionService interactionService,
            IVoucherService voucherService,
            VoucherModuleSettings moduleSettings,
            IVatManager vats,
            ITicketManager ticketManager,
            IAuthManager authManager
            )
        {
            logger = loggerFactory.CreateLogger<VoucherLookupViewModel>();

            this.regionManager = regionManager;
            this.interactionService = interactionService;
            this.voucherService = voucherService;
            this.vats = vats;
            this.ticketManager = ticketManager;
            this.authManager = authManager;

            // Settings are copied once here, so later changes to the settings object do not reach
            // this view model.
            voucherVatCategory = moduleSettings.VoucherVatCategory;
            voucherUserName = moduleSettings.UserName;

            // In Prism's Subscribe, passing true keeps a strong reference to the handler, so this
            // view model stays subscribed for as long as the event aggregator lives.
            eventAggregator.GetEvent<SaleEnteredEvent>().Subscribe(OnSaleEntered, true);
            eventAggregator.GetEvent<TicketClosedEvent>().Subscribe(OnTicketClosed, true);

            // Each command pairs an action with a Can* predicate, and those predicates read state
            // that OnPropertyChanged watches, so changing that state re-evaluates them.
            goBackCommand = new DelegateCommand(GoBack, CanGoBack);
            findVoucherCommand = AsyncDelegateCommand.FromAsyncHandler(OnFindVoucher, CanFindVoucher);
            applyVoucherCommand = AsyncDelegateCommand.FromAsyncHandler(ApplyVoucherAsync, CanApplyVoucher);
            activateVoucherCommand = AsyncDelegateCommand.FromAsyncHandler(ActivateVoucherAsync, CanActivateVoucher);
            clearVoucherCommand = new DelegateCommand(OnClearVoucher, CanClearVoucher);
            widgetCommand = new DelegateCommand(OnWidgetAction, CanWidgetAction);
        }
#pragma warning restore S107 // Methods should not have too many parameters
        #endregion

        #region Properties

        public ICommand GoBackCommand => goBackCommand;

        public ICommand FindVoucherCommand => findVoucherCommand;

        public ICommand ActivateVoucherCommand => activateVoucherCommand;

        public ICommand ApplyVoucherCommand => applyVoucherCommand;

        public ICommand ClearVoucherCommand => clearVoucherCommand;

        public ICommand WidgetCommand => widgetCommand;

        private IRegionNavigationJournal NavigationJournal
        {
            get => navigationJournal;
            set
            {
                // Skipping an identical reference avoids a needless CanExecute refresh of the
                // go-back command.
                if (ReferenceEquals(value, navigationJournal))
                    return;

                navigationJournal = value;
                OnNavigationJournalChanged();
            }
        }

        public string Search
        {
            get => search;
            set => SetValue(ref search, value);
        }

        public Ticket CurrentTicket
        {
            get => currentTicket;
            private set => SetValue(ref currentTicket, value);
        }

        public Voucher Voucher
        {
            get => voucher;
            private set => SetValue(ref voucher, value);
        }
        public bool HasVoucher => Voucher is not null;

        #endregion

        #region Private methods

        /// <summary>
        /// Only an open ticket becomes the current ticket; a closed one leaves the previous value
        /// in place, but the widget button is re-evaluated in either case.
        /// </summary>
        private void OnSaleEntered(Ticket ticket)
        {
            if (!ticket.IsClosed)
            {
                CurrentTicket = ticket;
            }

            widgetCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Clears the tracked ticket when it is the one that closed. It then starts voucher
        /// processing in the background, but only for tickets closed on this device or tickets with
        /// no close info.
        /// </summary>
        private void OnTicketClosed(Ticket ticket)
        {
            if (ticket is null)
                return;

            if (CurrentTicket?.Id == ticket.Id)
                CurrentTicket = null;

            // A ticket closed on a different device is skipped, so each sold voucher is handled
            // only by the device that closed it. If CloseInfo is null, processing goes ahead.
            if (ticket.CloseInfo is not null && ticket.CloseInfo.DeviceName != authManager.User.Identity?.Device.Name)
                return;

            // Runs on a thread-pool thread with no cancellation, and the result is discarded.
            // Failures reach OnPurchasedVoucherItemsHandlingError through the OnError extension.
            _ = Task.Run(() => HandlePurchasedVoucherItemsAsync(ticket, CancellationToken.None)).OnError(OnPurchasedVoucherItemsHandlingError);
        }

        /// <summary>
        /// Logs the failure and shows an error notification. The notification is marshalled to the
        /// UI thread because this is reached from background work.
        /// </summary>
        private bool OnPurchasedVoucherItemsHandlingError(Exception ex)
        {
            string message = "Nastala chyba pri práci s poukážkami.";
            logger.LogError(ex, message);

            INotificationContext notification = NotificationContext.CreateError(message, ex);
            DispatcherHelper.BeginInvokeOnUI(() => Interactivity.NotificationAsync(notification));
            return true;
        }

        /// <summary>
        /// Processes voucher items one at a time and in order. Any failure throws and stops the
        /// rest, while items already processed keep their server-side state.
        /// </summary>
        private async Task HandlePurchasedVoucherItemsAsync(Ticket ticket, CancellationToken cancellationToken)
        {
            if (ticket is null)
                throw new ArgumentNullException(nameof(ticket));

            // Only items that Voucher.IsVoucherItem accepts are handled; a ticket with none
            // returns without logging.
            var purchasedVouchers = ticket.Items.Where(i => Voucher.IsVoucherItem(i)).ToArray();

            if (purchasedVouchers.Length == 0)
                return;

            logger.LogInformation("Processing purchased voucher items. Items to process: {count}.", purchasedVouchers.Length);

            foreach (var item in purchasedVouchers)
            {
                decimal quantity = item.Quantity.Amount;
                // Each voucher item must have a quantity of exactly 1, because one item maps to
                // one voucher code. A quantity of 2 throws before any server call for that item.
                if (quantity != 1)
                    throw new InvalidOperationException(String.Format("Položka s kupónom má nesprávne množstvo ({0}). Očakávané množstvo je 1.", quantity));

                string voucherCode = Voucher.GetVoucherCode(item);
                decimal unitPrice = item.UnitPriceBrutto.Amount;
                // The sign of the gross unit price decides the operation. A price of 20 activates
                // the voucher, while 0 or -20 deactivates it.
                bool isActivation = unitPrice > 0;
                string activityMessage = (isActivation ? "Aktivujem" : "Deaktivujem") + " poukaz číslo '" + voucherCode + "'.";
                logger.LogInformation(activityMessage);

                Task<Voucher> voucherTask = isActivation ?
                    voucherService.ActivateAsync(voucherCode, voucherUserName, cancellationToken) :
                    voucherService.DeactivateAsync(voucherCode, voucherUserName, cancellationToken);

                // Wraps any service failure with the voucher code so the notification shows which
                // voucher failed.
                try
                {
                    await voucherTask;

                    string debugMessage = " poukaz číslo '" + voucherCode + "' bol úspešne " + (isActivation ? "aktivovaný." : "deaktivovaný.");
                    logger.LogInformation(debugMessage, Prism.Logging.Category.Info, Prism.Logging.Priority.None);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Nastala chyba pri spracúvaní poukážky '" + voucherCode + "' na serveri.", ex);
                }
            }
        }

        private void OnNavigationJournalChanged()
        {
            goBackCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Each property change refreshes the commands whose Can* predicates read that property.
        /// </summary>
        protected override void OnPropertyChanged(Object sender, String propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            switch (propertyName)
            {
                case nameof(Search):
                    findVoucherCommand.RaiseCanExecuteChanged();
                    // Typing a new search clears any voucher found earlier, so activate and apply
                    // cannot act on a voucher that no longer matches the code.
                    Voucher = null;
                    break;

                case nameof(Voucher):
                    activateVoucherCommand.RaiseCanExecuteChanged();
                    applyVoucherCommand.RaiseCanExecuteChanged();
                    clearVoucherCommand.RaiseCanExecuteChanged();
                    // HasVoucher is computed from Voucher, so it needs its own change notification
                    // whenever Voucher changes.
                    RaisePropertyChanged(nameof(HasVoucher));
                    break;

                case nameof(CurrentTicket):
                    widgetCommand.RaiseCanExecuteChanged();
                    findVoucherCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        /// <summary>
        /// Takes a snapshot of Search before awaiting, so edits made during the lookup do not
        /// change the code being searched. On failure it ends the activity indicator and shows the
        /// exception message.
        /// </summary>
        private async Task OnFindVoucher()
        {
            var cancellationToken = CancellationToken.None;
            var voucherCode = Search;
            var voucherUserName = this.voucherUserName;
            ActivityContext? activity = null;

            try
            {
                activity = await Interactivity.ActivityAsync("Vyhľadávam kartu.");
                // The service call runs via Task.Run, and the result is assigned back after the
                // await. Setting Voucher raises its change notification, which enables or disables
                // activate, apply and clear.
                Voucher = await Task.Run(() => voucherService.FindAsync(voucherCode, voucherUserName, cancellationToken));
                activity.EndActivity();
            }
            catch (Exception ex)
            {
                activity?.EndActivity();
                var notification = new NotificationContext()
                {
                    Content = ex.Message,
                    Level = NotificationLevel.Error,
                    Title = "Poukaz sa nepodarilo vyhľadať."
                };

                await interactionService.NotificationAsync(notification);
            }
        }

        /// <summary>
        /// Searching needs both a non-empty code and an open current ticket, since every later
        /// action modifies that ticket.
        /// </summary>
        private bool CanFindVoucher()
        {
            return !String.IsNullOrEmpty(Search) && CurrentTicket is not null;
        }

        /// <summary>
        /// Activates the found voucher on the current ticket and saves the ticket. It navigates
        /// back afterward even if an error was shown.
        /// </summary>
        private async Task ActivateVoucherAsync()
        {
            var cancellationToken = CancellationToken.None;
            // Voucher and ticket are captured before the first await, so the operation uses the
            // values that were shown when the command started.
            var voucher = Voucher;
            var ticket = currentTicket;
            ActivityContext? activity = null;

            try
            {
                activity = await Interactivity.ActivityAsync("Aktivujem poukaz.");
                var vat = await Task.Run(() => GetVoucherVatAsync(cancellationToken));
                // Activate receives the ticket and the VAT from GetVoucherVatAsync, so a VAT
                // lookup failure prevents any change to the ticket.
                voucher.Activate(ticket, vat);
                await ticketManager.UpdateOrCreateAsync(ticket, cancellationToken);
                activity.EndActivity();
            }
            catch (Exception ex)
            {
                activity?.EndActivity();
                var notification = new NotificationContext()
                {
                    Content = ex.Message,
                    Level = NotificationLevel.Error,
                    Title = "Poukaz sa nepodarilo aktivovať."
                };

                await Interactivity.NotificationAsync(notification);
            }

            // This runs after both success and failure, because the catch block does not return.
            GoBack();
        }

        private bool CanActivateVoucher()
        {
            // Activation is offered only for a voucher that is neither activated nor used; apply
            // requires the opposite activation state, so the two are never enabled together.
            return CurrentTicket is not null && Voucher is not null && !Voucher.IsActivated && !Voucher.IsUsed;
        }

        /// <summary>
        /// Same flow as ActivateVoucherAsync, except that it applies the voucher's discount to the
        /// ticket before saving it.
        /// </summary>
        private async Task ApplyVoucherAsync()
        {
            var cancellationToken = CancellationToken.None;
            var ticket = CurrentTicket;
            var voucher = Voucher;
            var voucherCode = voucher.Code;
            ActivityContext? activity = null;

            try
            {
                activity = await Interactivity.ActivityAsync("Uplatňujem poukaz.");
                var vat = await Task.Run(() => GetVoucherVatAsync(cancellationToken));
                voucher.ApplyDiscount(ticket, vat);
                await ticketManager.UpdateOrCreateAsync(ticket, cancellationToken);
                activity.EndActivity();
            }
            catch (Exception ex)
            {
                activity?.EndActivity();
                var notification = new NotificationContext()
                {
                    Title = "Poukaz sa nepodarilo uplatniť.",
                    Content = ex.Message,
                    Level = NotificationLevel.Error,
                    OkActionText = "OK"
                };

                await Interactivity.NotificationAsync(notification);
            }

            GoBack();
        }

        private bool CanApplyVoucher()
        {
            // Apply needs an activated, unused voucher and an open current ticket.
            return CurrentTicket is not null && Voucher is not null && Voucher.IsActivated && !Voucher.IsUsed;
        }

        /// <summary>
        /// Resolves the VAT for voucherVatCategory once and caches it. Later calls return the
        /// cached value without querying the VAT manager.
        /// </summary>
        private async Task<Vat> GetVoucherVatAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (cachedVat is null)
            {
                var allVatTypes = await vats.GetAllAsync(cancellationToken);
                // SingleOrDefault throws if more than one VAT shares the category; if none
                // matches, the check below throws with a message pointing to the module settings.
                var voucherVat = allVatTypes.SingleOrDefault(i => i.Category == voucherVatCategory);

                if (voucherVat is null)
                {
                    throw new InvalidOperationException($"Trieda DPH číslo '{voucherVatCategory}' nebola nájdená. Skontrolujte nastavenia modulu.");
                }

                // Only a successful lookup is cached, so after a failure the next call queries
                // again.
                cachedVat = voucherVat;
            }

            return cachedVat;
        }

        private void OnClearVoucher()
        {
            ClearForm();
        }

        private bool CanClearVoucher()
        {
            return Voucher is not null;
        }

        private void GoBack()
        {
            // The journal is assigned in NavigateTo; the activate and apply flows call this method
            // directly instead of going through the command's CanGoBack check.
            NavigationJournal.GoBack();
        }

        private bool CanGoBack()
        {
            // Returns false while no journal is set, for example before the first navigation to
            // this view or after navigating away from it.
            return NavigationJournal?.CanGoBack ?? false;
        }

        private void OnWidgetAction()
        {
            // The view name matches the name VoucherModule uses to register VoucherLookupView in
            // the container.
            regionManager.RequestNavigate("MainRegion", "VoucherLookupView");
        }

        private bool CanWidgetAction()
        {
            // Reads the backing field directly; the menu button is enabled only while an open
            // ticket is tracked.
            return currentTicket is not null && !currentTicket.IsClosed;
        }
        #endregion

        #region IAsyncNavigationAware
        /// <summary>
        /// Returning true lets Prism reuse this single instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Each arrival starts with an empty form, and the continuation is called last so Prism can
        /// finish navigating.
        /// </summary>
        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            NavigationJournal = navigationContext.NavigationService.Journal;
            ClearForm();
            continuationCallback();
        }

        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            // Dropping the journal disables go-back while the view is inactive.
            NavigationJournal = null;
            ClearForm();
            continuationCallback();
        }

        /// <summary>
        /// Voucher is cleared first; clearing Search then clears Voucher again through
        /// OnPropertyChanged, which has no further effect.
        /// </summary>
        private void ClearForm()
        {
            Voucher = null;
            Search = null;
        }
        #endregion
    }
}
