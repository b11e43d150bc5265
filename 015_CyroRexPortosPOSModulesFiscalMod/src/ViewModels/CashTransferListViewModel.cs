/*
 * Backs a screen that lists the cash transfers in the current daily sales report for the user's
 * default fiscal device. From it the user can record a deposit or a withdrawal, open the cash
 * drawer or go back. On navigation in it subscribes to user changes, sets the fiscal name and
 * command states, then loads the daily sales report and the domestic currency in parallel before
 * Prism's continuation runs. A deposit or withdrawal raises a dialog through
 * CreateCashTransferRequest and, if confirmed, replaces DailySalesReport with the report the
 * dialog returns, which refreshes CashTransfersSum. Commands depend on the user's roles,
 * FiscalName and DomesticCurrency, so a change to any of them re-evaluates the commands.
 */
using FluentValidation;
using Microsoft.Extensions.Logging;
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Math;
using CyroRex.Math.Extensions;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.FiscalModule.Models;
using CyroRex.Portos.POS.Modules.FiscalModule.Resources;
using CyroRex.Portos.POS.Resources.Messages;
using CyroRex.Threading.Tasks.Extensions;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.FiscalModule.ViewModels
{
    /// <summary>
    /// The shared creation policy lets one instance serve every navigation, which is why
    /// NavigateFrom must undo the subscription that NavigateTo adds.
    /// </summary>
    [ExportViewModel(nameof(CashTransferListViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartRegistrationPolicy(RegistrationPolicy.Register)]
    public class CashTransferListViewModel : ViewModelBase, IAsyncNavigationAware
    {
		#region Fields

		/// <summary>
		/// Assigned through the NavigationJournal property so that GoBackCommand is re-evaluated,
		/// while GoBack and CanGoBack read this field directly.
		/// </summary>
		private IRegionNavigationJournal navigationJournal;

		private readonly IAuthManager authManager;

		private readonly IFiscalManager fiscalManager;

		private readonly IDailySalesReportManager dailySalesReportManager;

		private readonly ICurrencyManager currencyManager;

		/// <summary>
		/// Holds the authenticated user's default fiscal name and keeps its last value when a user
		/// who is not authenticated arrives.
		/// </summary>
		private string fiscalName;

		private DailySalesReport dailySalesReport;

		private Currency domesticCurrency;

		private readonly ILogger logger;

		#endregion

		#region Constructors

		public CashTransferListViewModel(
			ILoggerFactory loggerFactory,
			IAuthManager authManager,
			IFiscalManager fiscalManager,
			IDailySalesReportManager dailySalesReportManager,
			ICurrencyManager currencyManager)
		{
			logger = loggerFactory.CreateLogger<CashTransferListViewModel>();

			this.authManager = authManager;
			this.fiscalManager = fiscalManager;
			this.dailySalesReportManager = dailySalesReportManager;
			this.currencyManager = currencyManager;

			// Deposit and withdrawal share one predicate, so they are always enabled or disabled
			// together.
			DepositCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnDeposit, CanCreateCashTransfer);
			WithdrawalCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnWithdrawal, CanCreateCashTransfer);
			OpenDrawerCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OpenDrawer, CanOpenDrawer);
			GoBackCommand = new DelegateCommand(GoBack, CanGoBack);

			CreateCashTransferRequest = new InteractionRequest<CreateCashTransferConfirmation>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the CreateCashTransfer interaction.
		/// </summary>
		public InteractionRequest<CreateCashTransferConfirmation> CreateCashTransferRequest { get; private set; }

		/// <summary>
		/// Gets the DepositCommand.
		/// </summary>
		public SingleAsyncRequestDelegateCommand DepositCommand { get; private set; }

		/// <summary>
		/// Gets the WithdrawalCommand.
		/// </summary>
		public SingleAsyncRequestDelegateCommand WithdrawalCommand { get; private set; }

		/// <summary>
		/// Gets the OpenDrawerCommand.
		/// </summary>
		public SingleAsyncRequestDelegateCommand OpenDrawerCommand { get; private set; }

		/// <summary>
		/// Gets the GoBackCommand.
		/// </summary>
		public DelegateCommand GoBackCommand { get; private set; }

		public DailySalesReport DailySalesReport
		{
			get => dailySalesReport;
			set => SetValue(ref dailySalesReport, value);
		}

		public Currency DomesticCurrency
		{
			get => domesticCurrency;
			set => SetValue(ref domesticCurrency, value);
		}

		public Money CashTransfersSum
		{
			get
			{
				// Until DomesticCurrency is loaded the empty label is used, so the fallback amount
				// can still be created.
				string currency = DomesticCurrency?.Label ?? string.Empty;

				// With no report or no transfer list this falls back to Money.Create for the
				// currency label; otherwise the amounts of all transfers are summed.
				return DailySalesReport?.CashTransfers?.Sum(ct => ct.Amount) ?? Money.Create(currency);
			}
		}

		/// <summary>
		/// Only a real change calls OnNavigationJournalChanged, so assigning the same journal again
		/// raises nothing.
		/// </summary>
		private IRegionNavigationJournal NavigationJournal
		{
			get => navigationJournal;
			set
			{
				if (value != navigationJournal)
				{
					var oldValue = navigationJournal;
					navigationJournal = value;
					OnNavigationJournalChanged(oldValue, value);
				}
			}
		}

		public string FiscalName
		{
			get => fiscalName;
			private set => SetValue(ref fiscalName, value);
		}

		#endregion

		#region Methods

		/// <summary>
		/// CashTransfersSum has no setter, so a new report must announce it here. DomesticCurrency
		/// feeds CanCreateCashTransfer, so its arrival after the async load enables deposit and
		/// withdrawal.
		/// </summary>
		protected override void OnPropertyChanged(object sender, string propertyName)
		{
			base.OnPropertyChanged(sender, propertyName);

			switch (propertyName)
			{
				case nameof(DailySalesReport):
					RaisePropertyChanged(nameof(CashTransfersSum));
					break;

				case nameof(DomesticCurrency):
					DepositCommand.RaiseCanExecuteChanged();
					WithdrawalCommand.RaiseCanExecuteChanged();
					break;
			}
		}

		private void AuthManager_UserContextChanged(Principal user)
		{
			// The update sets a bound property and raises CanExecuteChanged, so it is dispatched
			// to the UI thread.
			DispatcherHelper.InvokeOnUI(() =>
			{
				UpdateUserRights(user);
			});
		}

		private void UpdateUserRights(Principal user)
		{
			var identity = user.Identity;

			// FiscalName is left unchanged for a user who is not authenticated, but the role
			// checks in the predicates still change, so the re-evaluation below runs in both
			// cases.
			if (identity.IsAuthenticated)
			{
				FiscalName = identity.GetDefaultFiscalName();
			}

			DepositCommand.RaiseCanExecuteChanged();
			WithdrawalCommand.RaiseCanExecuteChanged();
			OpenDrawerCommand.RaiseCanExecuteChanged();
		}

		private void OnNavigationJournalChanged(IRegionNavigationJournal oldValue, IRegionNavigationJournal value)
		{
			GoBackCommand.RaiseCanExecuteChanged();
		}

		private async Task OnDeposit()
        {
			var cashTransaction = new CreateCashTransferConfirmation(CashTransferType.Deposit)
			{
				Title = FiscalUiMessages.createCashTransferDialog_lbl_depositCaption,
				DomesticCurrency = DomesticCurrency
			};

			// Awaits the dialog; if it is not confirmed, the current report stays in place.
			var confirmation = await CreateCashTransferRequest.RaiseAsync(cashTransaction);
			if (confirmation.Confirmed)
			{
				// Replacing the report goes through OnPropertyChanged, which refreshes
				// CashTransfersSum.
				DailySalesReport = confirmation.DailySalesReport;
			}
		}

		private async Task OnWithdrawal()
		{
			var cashTransaction = new CreateCashTransferConfirmation(CashTransferType.WithDrawal)
			{
				Title = FiscalUiMessages.createCashTransferDialog_lbl_witdrawalCaption,
				DomesticCurrency = DomesticCurrency
			};

			var confirmation = await CreateCashTransferRequest.RaiseAsync(cashTransaction);
			if (confirmation.Confirmed)
			{
				DailySalesReport = confirmation.DailySalesReport;
			}
		}

        /// <summary>
        /// For example, a user with the DailySalesReport role and a fiscal name still sees both
        /// commands disabled until GetDomesticAsync has set DomesticCurrency.
        /// </summary>
        private bool CanCreateCashTransfer() =>
            authManager.User.IsInRole(Roles.DailySalesReport) &&
            FiscalName.IsNotNullNorEmpty() &&
            DomesticCurrency != null;

		private async Task OpenDrawer()
		{
			// Captured before the await, so the drawer opened belongs to the fiscal name that was
			// current when the command ran.
			var fiscalName = FiscalName;
			var cancellationToken = CancellationToken.None;

			// Failures are not rethrown; each one ends as an error notification showing the
			// exception message.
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
					Level = NotificationLevel.Error
				};

				await Interactivity.NotificationAsync(context);
			}
		}

        private bool CanOpenDrawer() =>
            authManager.User.IsInRole(Roles.OpenDrawer) &&
            FiscalName.IsNotNullNorEmpty();

		// NAVIGATION

		private void GoBack()
		{
			navigationJournal.GoBack();
		}

		private bool CanGoBack()
		{
			return navigationJournal != null && navigationJournal.CanGoBack;
		}

		#endregion

		#region IAsyncNavigationAware

		/// <inheritdoc/>
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		/// <inheritdoc/>
		public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
		{
			// Setting the journal here re-evaluates GoBackCommand against the journal of this
			// navigation.
			NavigationJournal = navigationContext.NavigationService.Journal;

			// Removed in NavigateFrom; without that removal, each return to this view would add
			// another handler.
			authManager.UserChanged += AuthManager_UserContextChanged;
			UpdateUserRights(authManager.User);

			var cancellationToken = CancellationToken.None;
			// Read straight from the identity rather than from FiscalName, which is set only for
			// an authenticated user.
			var fiscalName = authManager.User.Identity.GetDefaultFiscalName();

			// Both loads run in parallel, and each OnSuccess assigns its result, which triggers
			// the property change handling above.
			var tasks = new[]
			{
				Task.Run(() => dailySalesReportManager.GetCurrentDailySalesReportOrDefaultAsync(fiscalName, cancellationToken)).OnSuccess(dsr => DailySalesReport = dsr),
				Task.Run(() => currencyManager.GetDomesticAsync(cancellationToken)).OnSuccess(currency => DomesticCurrency = currency)
			};

			// A failure in either load goes to HandleNavigateToError, and the continuation is
			// attached to the combined task so Prism finishes navigating after the loads.
			Task
				.WhenAll(tasks)
				.OnError(HandleNavigateToError)
				.OnCompleted(continuationCallback);
		}

		/// <inheritdoc/>
		public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
		{
			// Removes the handler added in NavigateTo before letting Prism continue.
			authManager.UserChanged -= AuthManager_UserContextChanged;
			continuationCallback();
		}

		/// <summary>
		/// Logs the failure, shows an error notification without awaiting it, and returns true to
		/// OnError.
		/// </summary>
		private bool HandleNavigateToError(Exception ex)
		{
			var message = GeneralMessages.NavigationFailed;
			logger.LogError(ex, message);

			var notification = NotificationContext.CreateError(message, ex.Message);
			Interactivity.NotificationAsync(notification);

			return true;
		}

		#endregion
	}
}
