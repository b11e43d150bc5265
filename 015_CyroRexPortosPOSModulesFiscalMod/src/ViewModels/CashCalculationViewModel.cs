/*
 * Drives the cash count screen. On navigation it records the region journal, subscribes to user
 * changes, refreshes rights and lazily builds the denomination list for the domestic currency.
 * Printing turns the list into a text body and sends it as a nonfiscal record to the user's
 * default fiscal device. While the call runs, RequestInProgressTask holds the pending task, which
 * CanPrint checks. NavigateFrom removes the subscription and clears the journal. The part is
 * shared and the list is created only when null, so entered quantities survive between visits.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Prism.Commands;
using Prism.Regions;

using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Resources.Messages;

using Messages = CyroRex.Portos.POS.Resources.Messages.GeneralMessages;

using Identity = CyroRex.Portos.POS.Infrastructure.Services.Identity;
using IAuthManager = CyroRex.Portos.POS.Infrastructure.Services.IAuthManager;


namespace CyroRex.Portos.POS.Modules.FiscalModule.ViewModels
{
    [ExportViewModel("CashCalculationViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartRegistrationPolicy(RegistrationPolicy.Manual)]
    public class CashCalculationViewModel
        : ViewModelBase, IAsyncNavigationAware
    {
        /// <summary>
        /// The face values are in ascending order, and each becomes one row in that order, both on
        /// screen and in the printout.
        /// </summary>
        private static readonly decimal[] CashValues = new decimal[] { 0.01M, 0.02M, 0.05M, 0.1M, 0.2M, 0.5M, 1M, 2M, 5M, 10M, 20M, 50M, 100M, 200M, 500M };

        public CashCalculationViewModel(
            ILoggerFactory loggerFactory,
            IAuthManager authManager,
            IFiscalManager fiscals,
            ICurrencyManager currencies,
            IInteractionService interactionService
        )
        {
            logger = loggerFactory.CreateLogger<CashCalculationViewModel>();

            this.authManager = authManager;
            this.fiscals = fiscals;
            this.currencies = currencies;
            this.interactionService = interactionService;

            RequestInProgressTask = new NotificationTask();

            GoBackCommand = new DelegateCommand(OnGoBack, CanGoBack);
            PrintCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnPrint, CanPrint);
        }

        public DelegateCommand GoBackCommand
        { get; }

        public SingleAsyncRequestDelegateCommand PrintCommand
        { get; }

        public CashCalculationItems Items
        {
            get
            {
                return items;
            }
            set
            {
                SetValue(ref items, value, () => Items);
            }
        }

        private IRegionNavigationJournal NavigationJournal
        {
            get
            {
                return navigationJournal;
            }
            set
            {
                // Only real changes propagate, so GoBack availability is re-evaluated when the
                // journal is set on arrival or cleared on leaving.
                if (value != navigationJournal)
                {
                    var oldValue = navigationJournal;

                    navigationJournal = value;

                    OnNavigationJournalChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the value that determines if the request is in progress in a non-blocking operation.
        /// </summary>
        public NotificationTask RequestInProgressTask
        { get; }

        public string FiscalName
        {
            get
            {
                return fiscalName;
            }
            private set
            {
                SetValue(ref fiscalName, value, () => FiscalName);
            }
        }


        private CashCalculationItems items;
        private IRegionNavigationJournal navigationJournal;
        private string fiscalName;

        private readonly IAuthManager authManager;
        private readonly IFiscalManager fiscals;
        private readonly ICurrencyManager currencies;
        private readonly IInteractionService interactionService;
        private readonly ILogger logger;

        private void OnNavigationJournalChanged(IRegionNavigationJournal oldValue, IRegionNavigationJournal value)
        {
            GoBackCommand.RaiseCanExecuteChanged();
        }

        private void AuthManager_UserContextChanged(CyroRex.Portos.POS.Infrastructure.Services.Principal user)
        {
            // The update is marshalled to the UI thread because it sets a bound property and
            // raises CanExecuteChanged.
            DispatcherHelper.InvokeOnUI(() =>
            {
                UpdateUserRights(user);
            });
        }

        private void UpdateUserRights(Infrastructure.Services.Principal user)
        {
            var identity = user.Identity;
            // An unauthenticated user keeps the previous FiscalName; only the command state is
            // refreshed.
            if (identity.IsAuthenticated)
            {
                FiscalName = identity.GetDefaultFiscalName();
            }

            PrintCommand.RaiseCanExecuteChanged();
        }

        private async Task OnPrint()
        {
            var fiscalName = FiscalName;
            // There is no cancellation, so the print runs until the fiscal call completes or
            // fails.
            var cancellationToken = CancellationToken.None;

            try
            {
                var recordBody = Items.GetPrintOutput();

                var nonfiscalRecordContext = new NonfiscalRecordContext { RecordBody = recordBody };

                var task = fiscals.PrintNonfiscalRecord(fiscalName, nonfiscalRecordContext, cancellationToken);

                // The task is assigned before awaiting so the in-progress state covers the whole
                // device call.
                RequestInProgressTask.Task = task;
                await task.ConfigureAwait(true);
            }
            catch(Exception exception)
            {
                // Failures from building the body or printing are logged and shown as an error
                // notification instead of propagating to the command.
                var errorMessage = Messages.CashCalculationPrintError;
                logger.LogError(exception, errorMessage);

                var confirmationContext = NotificationContext.CreateError(errorMessage, exception.Message);
                await interactionService.NotificationAsync(confirmationContext).ConfigureAwait(true);
            }
        }

        private bool CanPrint()
        {
            // Printing requires no running request, a non-empty default fiscal name (set only for
            // authenticated users) and the cash calculation print role.
            return RequestInProgressTask.IsNotRunning && FiscalName.IsNotNullNorEmpty() && authManager.User.IsInRole(Roles.NonfiscalCanPrintCashCalculation);
        }

        private void OnGoBack()
        {
            navigationJournal.GoBack();
        }

        private bool CanGoBack()
        {
            // This is false when no journal is set, that is before NavigateTo or after
            // NavigateFrom.
            return navigationJournal?.CanGoBack ?? false;
        }

        #region IAsyncRegionNavigator
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            NavigationJournal = navigationContext.NavigationService.Journal;

            // The handler is subscribed on each arrival and removed in NavigateFrom, so the shared
            // instance does not accumulate handlers.
            authManager.UserChanged += AuthManager_UserContextChanged;
            UpdateUserRights(authManager.User);

            // This is not awaited, so navigation completes at once and Items is assigned later,
            // raising a change notification when the currency lookup finishes.
            EnsureItems(CancellationToken.None);

            continuationCallback();
        }

        private async Task EnsureItems(CancellationToken cancellationToken)
        {
            // The list is built only once per instance, and later visits reuse it with its entered
            // quantities.
            if (Items == null)
            {
                var currencyLabel = (await currencies.GetDomesticAsync(cancellationToken).ConfigureAwait(true)).Label;

                Items = new CashCalculationItems(currencyLabel, CashValues);
            }
        }

        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            authManager.UserChanged -= AuthManager_UserContextChanged;
            // Clearing the journal raises CanExecuteChanged, which disables GoBack while the view
            // is inactive.
            NavigationJournal = null;

            continuationCallback();
        }
        #endregion
    }
}
