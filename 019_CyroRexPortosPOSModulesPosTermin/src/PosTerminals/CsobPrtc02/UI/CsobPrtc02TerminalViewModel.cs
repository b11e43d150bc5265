/*
 * Backs a terminal maintenance screen with commands for a subtotal, a closure and a line
 * connection test on the PRTC02 terminal, plus a back command. Each terminal command creates a
 * fresh ProgressMessageObserver, wraps the terminal call in StartInteractionAsync and
 * FinishInteractionAsync, and then shows a toast. If any step throws, it logs the error and shows
 * an error notification instead. Whether a command can run depends on the current user, and going
 * back depends on the navigation journal. NavigateTo sets the journal and subscribes to
 * UserChanged, and NavigateFrom undoes both, so command states follow the user only while the view
 * is active.
 */
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Configuration;
using CyroRex.PosTerminal.Prtc02;
using CyroRex.PosTerminal.Prtc02.Models;
using Prism.Commands;
using Prism.Regions;
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Models;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models.Security;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.UI
{
    internal class CsobPrtc02TerminalViewModel 
        : ViewModelBase, IAsyncNavigationAware
    {
        /// <summary>
        /// Written only through the NavigationJournal property so that GoBackCommand is refreshed.
        /// It is null before NavigateTo and after NavigateFrom.
        /// </summary>
        private IRegionNavigationJournal navigationJournal;
        private readonly IInteractionService interactionService;
        private readonly ILoggerFactory loggerFactory;
        private readonly Prtc02Terminal prtc02Terminal;
        private readonly IAuthManager authManager;
        private readonly IFiscalManager fiscalManager;
        /// <summary>
        /// Only PrintClosures is read, and it is passed to every observer.
        /// </summary>
        private readonly CsobPrtc02TerminalPrintSettings printSettings;
        private readonly ILogger logger;

        public CsobPrtc02TerminalViewModel(
            ILoggerFactory loggerFactory,
            Prtc02Terminal prtc02Terminal,
            IInteractionService interactionService,
            IAuthManager authManager,
            IFiscalManager fiscalManager,
            CsobPrtc02TerminalPrintSettings printSettings)
        {
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            // The factory is also kept because each observer receives it.
            this.logger = loggerFactory.CreateLogger<CsobPrtc02TerminalViewModel>();
            this.prtc02Terminal = prtc02Terminal ?? throw new ArgumentNullException(nameof(prtc02Terminal));
            this.interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
            this.fiscalManager = fiscalManager ?? throw new ArgumentNullException(nameof(fiscalManager));
            this.printSettings = printSettings ?? throw new ArgumentNullException(nameof(printSettings));

            // All four predicates read state that changes later: the journal for going back and
            // authManager.User for the rest. Each is refreshed by an explicit
            // RaiseCanExecuteChanged.
            this.GoBackCommand = new DelegateCommand(OnGoBack, CanGoBack);
            this.SubtotalsCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnPrintSubtotals, CanPrintSubtotals);
            this.ClosureCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnPrintClosure, CanPrintClosure);
            this.LineConnectionTestCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnTestLineConnection, CanTestLineConnection);
        }

        #region Public properties

        public DelegateCommand GoBackCommand { get; }
        public SingleAsyncRequestDelegateCommand SubtotalsCommand { get; }
        public SingleAsyncRequestDelegateCommand ClosureCommand { get; }
        public SingleAsyncRequestDelegateCommand LineConnectionTestCommand { get; }

        #endregion

        #region Private properties

        private IRegionNavigationJournal NavigationJournal
        {
            get => this.navigationJournal;
            // Reference comparison means that assigning the same journal again does not raise
            // CanExecuteChanged.
            set
            {
                if (!object.ReferenceEquals(value, this.navigationJournal))
                {
                    this.navigationJournal = value;
                    this.OnNavigationJournalChanged();
                }
            }
        }

        #endregion

        #region Private methods

        private void OnNavigationJournalChanged()
        {
            this.GoBackCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The token is CancellationToken.None, so the operation cannot be cancelled from here. Any
        /// exception from the three awaits is caught below.
        /// </summary>
        private async Task OnPrintSubtotals()
        {
            var cancellationToken = CancellationToken.None;
            try
            {
                // The using block disposes the observer even when a step throws. On a failure
                // FinishInteractionAsync is skipped.
                using (var observer = this.CreateMessgeObserver())
                {
                    await observer.StartInteractionAsync(cancellationToken).ConfigureAwait(true);
                    await this.prtc02Terminal.SubtotalsAsync(observer, cancellationToken).ConfigureAwait(true);
                    await observer.FinishInteractionAsync(cancellationToken).ConfigureAwait(true);
                }
                // This runs only after all three awaits succeed and the observer has been
                // disposed. The message is shown with the value 4000 converted to TimeDuration.
                this.interactionService.ToastAsync("Priebežná uzávierka terminálu bola úspešne vykonaná.",
                    (TimeDuration)4000);
            }
            catch (Exception ex)
            {
                // The same constant is written to the log and passed, together with ex.Message, to
                // the error notification.
                const string logMsg = "Nastala chyba pri priebežnej uzávierke terminálu.";
                this.logger.LogError(ex, logMsg);

                var notificationContext = NotificationContext.CreateError(logMsg, ex.Message);
                await this.interactionService.NotificationAsync(notificationContext).ConfigureAwait(true);
            }
        }

        private bool CanPrintSubtotals()
        {
            // The subtotal requires the POS_TERMINAL_SUBTOTALS role on the current user.
            return authManager.User.IsInRole(Roles.POS_TERMINAL_SUBTOTALS);
        }

        /// <summary>
        /// Follows the same sequence as OnPrintSubtotals but calls ClosureAsync, and it has its own
        /// success and error texts.
        /// </summary>
        private async Task OnPrintClosure()
        {
            var cancellationToken = CancellationToken.None;
            try
            {
                using (var observer = this.CreateMessgeObserver())
                {
                    await observer.StartInteractionAsync(cancellationToken).ConfigureAwait(true);     
                    await this.prtc02Terminal.ClosureAsync(observer, cancellationToken).ConfigureAwait(true);
                    await observer.FinishInteractionAsync(cancellationToken).ConfigureAwait(true);
                }
                this.interactionService.ToastAsync("Uzávierka terminálu bola úspešne vykonaná.",
                    (TimeDuration)4000);
            }
            catch (Exception ex)
            {
                const string logMsg = "Nastala chyba pri uzávierke terminálu.";
                this.logger.LogError(ex, logMsg);

                var notificationContext = NotificationContext.CreateError(logMsg, ex.Message);
                await this.interactionService.NotificationAsync(notificationContext).ConfigureAwait(true);
            }
        }

        private bool CanPrintClosure()
        {
            // The closure requires the POS_TERMINAL_CLOSURE role.
            return this.authManager.User.IsInRole(Roles.POS_TERMINAL_CLOSURE);
        }

        /// <summary>
        /// Follows the same sequence as the other two operations, using LineCheckAsync.
        /// </summary>
        private async Task OnTestLineConnection()
        {
            var cancellationToken = CancellationToken.None;
            try
            {
                using (var observer = this.CreateMessgeObserver())
                {
                    await observer.StartInteractionAsync(cancellationToken).ConfigureAwait(true);
                    await this.prtc02Terminal.LineCheckAsync(observer, cancellationToken).ConfigureAwait(true);
                    await observer.FinishInteractionAsync(cancellationToken).ConfigureAwait(true);
                }
                this.interactionService.ToastAsync("Test spojenia bol úspešne vykonaný.",
                    (TimeDuration)4000);
            }
            catch (Exception ex)
            {
                const string logMsg = "Pri teste spojenia nastala chyba.";
                this.logger.LogError(ex, logMsg);

                var notificationContext = NotificationContext.CreateError(logMsg, ex.Message);
                await this.interactionService.NotificationAsync(notificationContext).ConfigureAwait(true);
            }
        }

        private bool CanTestLineConnection()
        {
            // No role is needed, only an authenticated identity.
            return this.authManager.User.Identity.IsAuthenticated;
        }

        /// <summary>
        /// A new observer is built for each operation. The fiscal name is read from the user who is
        /// current at that moment, and printSettings.PrintClosures is passed through together with
        /// the literal true and null.
        /// </summary>
        private ProgressMessageObserver CreateMessgeObserver()
        {
            var salesRepName = this.authManager.User.Identity.GetDefaultFiscalName();

            return new ProgressMessageObserver(
                    this.interactionService,
                    this.loggerFactory,
                    this.fiscalManager,
                    salesRepName,
                    this.printSettings.PrintClosures,
                    true,
                    null);
        }

        private void OnGoBack()
        {
            // Reached only through GoBackCommand, whose CanGoBack returns false while the journal
            // is null.
            this.navigationJournal.GoBack();
        }

        private bool CanGoBack()
        {
            // A null journal makes this false.
            return this.navigationJournal?.CanGoBack ?? false;
        }

        #endregion

        #region Implementation of IAsyncNavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Every navigation context is accepted as targeting this instance.
            return true;
        }

        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            // Setting the journal raises GoBackCommand.CanExecuteChanged through the property
            // setter.
            this.NavigationJournal = navigationContext.NavigationService.Journal;

            // The immediate call after subscribing makes the commands reflect the user who is
            // already signed in on arrival. The subscription is removed in NavigateFrom.
            this.authManager.UserChanged += OnUserChanged;
            OnUserChanged(authManager.User);

            // The continuation runs only after the journal and the subscription are in place.
            continuationCallback();
        }

        /// <summary>
        /// The argument is not used; the three predicates read authManager.User themselves.
        /// </summary>
        private void OnUserChanged(Principal obj)
        {
            this.ClosureCommand.RaiseCanExecuteChanged();
            this.SubtotalsCommand.RaiseCanExecuteChanged();
            this.LineConnectionTestCommand.RaiseCanExecuteChanged();
        }

        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            // Clearing the journal disables GoBackCommand until the next NavigateTo.
            this.NavigationJournal = null;

            this.authManager.UserChanged -= OnUserChanged;

            continuationCallback();
        }
        #endregion
    }
}
