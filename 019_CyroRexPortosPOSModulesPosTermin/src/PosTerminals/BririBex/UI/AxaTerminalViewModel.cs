/*
 * Backs the terminal screen with three terminal maintenance commands (subtotals, closure and a
 * line connection test) plus a back command. Each maintenance command wraps one terminal call in a
 * ProgressMessageObserver interaction, shows a toast on success, and logs and notifies on any
 * exception. Which commands are available depends on the current user. Navigating into the view
 * subscribes to user changes and refreshes all three commands; navigating away unsubscribes and
 * clears the journal that the back command uses.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using CyroRex.BrariVo;
using CyroRex.BrariVo.Configuration;
using CyroRex.BrariVo.Models;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Configuration;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Models;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Extensions;
using CyroRex.mPOS.Core.Models.Security;
using Prism.Commands;
using Prism.Regions;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.UI
{
    internal class AxaTerminalViewModel : ViewModelBase, IAsyncNavigationAware
    {
        /// <summary>
        /// Set only between NavigateTo and NavigateFrom and null otherwise, which disables
        /// GoBackCommand.
        /// </summary>
        private IRegionNavigationJournal? navigationJournal;

        private readonly IInteractionService interactionService;

        private readonly ILoggerFactory loggerFactory;

        private readonly AxaTerminal axaTerminal;

        private readonly IAuthManager authManager;

        private readonly IFiscalManager fiscalManager;

        private readonly BrariVoPrintSettings printSettings;

        private readonly ILogger logger;

        public AxaTerminalViewModel(
            ILoggerFactory loggerFactory,
            AxaTerminal axaTerminal,
            IInteractionService interactionService,
            IAuthManager authManager,
            IFiscalManager fiscalManager,
            BrariVoPrintSettings printSettings)
        {
            this.loggerFactory = loggerFactory
                ?? throw new ArgumentNullException(nameof(loggerFactory));

            this.logger = loggerFactory.CreateLogger<AxaTerminalViewModel>();

            this.axaTerminal = axaTerminal
                ?? throw new ArgumentNullException(nameof(axaTerminal));

            this.interactionService = interactionService
                ?? throw new ArgumentNullException(nameof(interactionService));

            this.authManager = authManager
                ?? throw new ArgumentNullException(nameof(authManager));

            this.fiscalManager = fiscalManager
                ?? throw new ArgumentNullException(nameof(fiscalManager));

            this.printSettings = printSettings
                ?? throw new ArgumentNullException(nameof(printSettings));

            // The Can predicates are read whenever the commands are evaluated; OnUserChanged and
            // OnNavigationJournalChanged raise CanExecuteChanged so that they are read again.
            GoBackCommand = new DelegateCommand(
                OnGoBack,
                CanGoBack);

            SubtotalsCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(
                OnPrintSubtotals,
                CanPrintSubtotals);

            ClosureCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(
                OnPrintClosure,
                CanPrintClosure);

            LineConnectionTestCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(
                OnTestLineConnection,
                CanTestLineConnection);
        }

        public DelegateCommand GoBackCommand { get; }

        public SingleAsyncRequestDelegateCommand SubtotalsCommand { get; }

        public SingleAsyncRequestDelegateCommand ClosureCommand { get; }

        public SingleAsyncRequestDelegateCommand LineConnectionTestCommand { get; }

        /// <summary>
        /// Assigning a different journal refreshes GoBackCommand; assigning the same one does
        /// nothing.
        /// </summary>
        private IRegionNavigationJournal? NavigationJournal
        {
            get => navigationJournal;
            set
            {
                if(value != navigationJournal)
                {
                    navigationJournal = value;
                    OnNavigationJournalChanged();
                }
            }
        }

        private void OnNavigationJournalChanged()
        {
            GoBackCommand.RaiseCanExecuteChanged();
        }

        private async Task OnPrintSubtotals()
        {
            // With CancellationToken.None, a started subtotals operation cannot be cancelled from
            // this screen.
            var cancellationToken = CancellationToken.None;

            try
            {
                // Disposal runs before the catch block, so a failed call still releases the
                // observer but skips FinishInteractionAsync.
                using (var observer = CreateMessgeObserver())
                {
                    await observer.StartInteractionAsync(cancellationToken)
                        .ConfigureAwait(true);

                    await axaTerminal.SubtotalsAsync(observer, cancellationToken)
                        .ConfigureAwait(true);

                    await observer
                        .FinishInteractionAsync(cancellationToken)
                        .ConfigureAwait(true);
                }

                // The success toast appears only after the interaction has finished and the
                // observer is disposed.
                interactionService.ToastAsync("Priebežná uzávierka terminálu bola úspešne vykonaná.", 4000);
            }
            catch (Exception ex)
            {
                // Any exception, not only terminal ones, is logged with this title and shown to
                // the user with its message; nothing is rethrown.
                const string errorTitle = "Nastala chyba pri priebežnej uzávierke terminálu.";

                logger.LogError(ex, errorTitle);

                var errorNotification = NotificationContext.CreateError(
                    errorTitle,
                    ex.Message);

                await interactionService.NotificationAsync(errorNotification)
                    .ConfigureAwait(true);
            }
        }

        private bool CanPrintSubtotals()
        {
            // Requires the current user's TerminalSubtotals role, checked again whenever the user
            // changes while the view is active.
            return authManager.User.IsInRole(Roles.TerminalSubtotals);
        }

        private async Task OnPrintClosure()
        {
            var cancellationToken = CancellationToken.None;

            try
            {
                using (var observer = CreateMessgeObserver())
                {
                    await observer.StartInteractionAsync(cancellationToken)
                        .ConfigureAwait(true);

                    // Uses the same start, call and finish order as subtotals, but for the closure
                    // command.
                    await axaTerminal.ClosureAsync(observer, cancellationToken)
                        .ConfigureAwait(true);

                    await observer.FinishInteractionAsync(cancellationToken)
                        .ConfigureAwait(true);
                }

                interactionService.ToastAsync("Uzávierka terminálu bola úspešne vykonaná.", 4000);
            }
            catch (Exception ex)
            {
                const string errorTitle = "Nastala chyba pri uzávierke terminálu.";

                logger.LogError(ex, errorTitle);

                var errorNotification = NotificationContext.CreateError(
                    errorTitle,
                    ex.Message);

                await interactionService.NotificationAsync(errorNotification)
                    .ConfigureAwait(true);
            }
        }

        private bool CanPrintClosure()
        {
            // Closure has its own role, so a user may be allowed subtotals but not closure.
            return authManager.User.IsInRole(Roles.TerminalClosure);
        }

        private async Task OnTestLineConnection()
        {
            var cancellationToken = CancellationToken.None;

            try
            {
                using (var observer = CreateMessgeObserver())
                {
                    await observer.StartInteractionAsync(cancellationToken)
                        .ConfigureAwait(true);

                    await axaTerminal.LineConnectionTestAsync(observer, cancellationToken)
                        .ConfigureAwait(true);

                    await observer.FinishInteractionAsync(cancellationToken)
                        .ConfigureAwait(true);
                }

                interactionService.ToastAsync("Test spojenia bol úspešne vykonaný.", 4000);
            }
            catch (Exception ex)
            {
                const string errorTitle = "Pri teste spojenia nastala chyba.";

                // If the terminal rejected the test and returned a LineConnectionTestResponse, its
                // text is shown; any other exception shows its own message.
                var errorContent = ex is AxaTerminalCommandException commandException
                    && commandException.Response is LineConnectionTestResponse testResponse
                    ? testResponse.Text
                    : ex.Message;

                logger.LogError(ex, errorTitle);

                var errorNotification = NotificationContext.CreateError(
                    errorTitle,
                    errorContent);

                await interactionService.NotificationAsync(errorNotification)
                    .ConfigureAwait(true);
            }
        }

        private bool CanTestLineConnection()
        {
            // Any authenticated user may run the test; no role is needed.
            return authManager.User.Identity.IsAuthenticated;
        }

        private ProgressMessageObserver CreateMessgeObserver()
        {
            var fiscalName = authManager.User.Identity.GetDefaultFiscalName();

            // The fifth argument, which the payment terminal fills from the merchant-receipt
            // setting, comes here from PrintClosures, and no message prefix is passed.
            return new ProgressMessageObserver(
                interactionService,
                loggerFactory,
                fiscalManager,
                fiscalName,
                printSettings.PrintClosures);
        }

        private void OnGoBack()
        {
            // Runs only after CanGoBack returned true, which requires a non-null journal.
            navigationJournal.GoBack();
        }

        private bool CanGoBack()
        {
            return navigationJournal?.CanGoBack ?? false;
        }

        /// <summary>
        /// Returning true lets the region reuse the existing view for every navigation request to
        /// it.
        /// </summary>
        public bool IsNavigationTarget(
            NavigationContext navigationContext)
        {
            return true;
        }

        public void NavigateTo(
            NavigationContext navigationContext,
            Action continuationCallback)
        {
            NavigationJournal = navigationContext.NavigationService.Journal;

            // Subscribes on each arrival and calls the handler once, so the commands match the
            // current user at once; NavigateFrom removes the subscription.
            authManager.UserChanged += OnUserChanged;
            OnUserChanged(authManager.User);

            // The callback is invoked synchronously once setup is done, letting navigation
            // continue.
            continuationCallback();
        }

        private void OnUserChanged(Principal _)
        {
            ClosureCommand.RaiseCanExecuteChanged();
            SubtotalsCommand.RaiseCanExecuteChanged();
            LineConnectionTestCommand.RaiseCanExecuteChanged();
        }

        public void NavigateFrom(
            NavigationContext navigationContext,
            Action continuationCallback)
        {
            // Clearing the journal disables the back command, and unsubscribing stops the view
            // model from reacting to user changes while it is off-screen.
            NavigationJournal = default;
            authManager.UserChanged -= OnUserChanged;

            continuationCallback();
        }
    }
}
