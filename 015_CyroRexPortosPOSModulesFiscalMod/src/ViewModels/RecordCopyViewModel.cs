/*
 * Backs a form that prints a copy of a fiscal record on the user's default fiscal device, or
 * reprints the last record. The record is identified by a ticket number plus either a daily sales
 * report date or a daily sales report number. Each navigation in stores the journal, subscribes to
 * user changes, refreshes the fiscal name and command states, and resets the form; navigation out
 * clears the journal and unsubscribes. Print tasks are handed to RequestInProgressTask, whose
 * status changes re-evaluate both print commands so neither can start while a print runs. The
 * outcome is reported by a toast on success, or by a logged error notification on failure.
 */
using FluentValidation;
using Microsoft.Extensions.Logging;
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Infrastructure;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Modules.FiscalModule.Resources;
using CyroRex.Portos.POS.Resources.Messages;
using Prism.Commands;
using Prism.Regions;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.FiscalModule.ViewModels
{
    [ExportViewModel(nameof(RecordCopyViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartRegistrationPolicy(RegistrationPolicy.Register)]
    public class RecordCopyViewModel : ViewModelBase, IAsyncNavigationAware
	{
		#region Fields

		/// <summary>
		/// Assigned through the NavigationJournal property so that GoBackCommand is re-evaluated,
		/// while OnGoBack and CanGoBack read this field directly.
		/// </summary>
		private IRegionNavigationJournal navigationJournal;

		private readonly IAuthManager authManager;

		private readonly IFiscalManager fiscalManager;

		private readonly IInteractionService interactionService;

		private string fiscalName;

		private readonly ILogger logger;

		/// <summary>
		/// Used only in date mode; otherwise dailySalesReportNumber selects the report.
		/// </summary>
		private DateTime dailySalesReportDate;

		private int dailySalesReportNumber;

		private int ticketNumber;

		/// <summary>
		/// Chooses which report identifier OnPrintTicket copies into RecordCopyContext and
		/// CanPrintTicket validates.
		/// </summary>
		private bool isDailySalesReportSpecifiedByDate;

		#endregion

		#region Constructors

		public RecordCopyViewModel(
			ILoggerFactory loggerFactory,
			IAuthManager authManager,
			IFiscalManager fiscalManager,
			IInteractionService interactionService)
		{
			logger = loggerFactory.CreateLogger<RecordCopyViewModel>();

			this.authManager = authManager;
			this.fiscalManager = fiscalManager;
			this.interactionService = interactionService;

			// Its status changes drive the CanExecute of both print commands: a running print
			// disables them and completion re-enables them.
			RequestInProgressTask = new NotificationTask();
			RequestInProgressTask.StatusChanged += RequestInProgressTask_StatusChanged;

			GoBackCommand = new DelegateCommand(OnGoBack, CanGoBack);
			PrintTicketCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnPrintTicket, CanPrintTicket);
			PrintLastTicketCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnPrintLastTicket, CanPrintLastTicket);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the GoBackCommand.
		/// </summary>
		public DelegateCommand GoBackCommand { get; private set; }

		/// <summary>
		/// Gets the PrintTicketCommand.
		/// </summary>
		public SingleAsyncRequestDelegateCommand PrintTicketCommand { get; private set; }

		/// <summary>
		/// Gets the PrintLastTicketCommand.
		/// </summary>
		public SingleAsyncRequestDelegateCommand PrintLastTicketCommand { get; private set; }

		public DateTime DailySalesReportDate
		{
			get => dailySalesReportDate;
			set => SetValue(ref dailySalesReportDate, value);
		}

		public int DailySalesReportNumber
		{
			get => dailySalesReportNumber;
			set => SetValue(ref dailySalesReportNumber, value);
		}

		public int TicketNumber
		{
			get => ticketNumber;
			set => SetValue(ref ticketNumber, value);
		}

		public bool IsDailySalesReportSpecifiedByDate
		{
			get => isDailySalesReportSpecifiedByDate;
			set => SetValue(ref isDailySalesReportSpecifiedByDate, value);
		}

		public NotificationTask RequestInProgressTask { get; }

		public string FiscalName
		{
			get => fiscalName;
			private set => SetValue(ref fiscalName, value);
		}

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

		#endregion

		#region Methods

		private void AuthManager_UserContextChanged(Principal user)
		{
			// Runs directly on whichever thread raises UserChanged.
			UpdateUserRights(user);
		}

		private void UpdateUserRights(Principal user)
		{
			var identity = user.Identity;

			// FiscalName is left unchanged for a user who is not authenticated, but the role
			// checks still change, so both commands are re-evaluated either way.
			if (identity.IsAuthenticated)
			{
				FiscalName = identity.GetDefaultFiscalName();
			}

			PrintTicketCommand.RaiseCanExecuteChanged();
			PrintLastTicketCommand.RaiseCanExecuteChanged();
		}

		private void OnNavigationJournalChanged(IRegionNavigationJournal oldValue, IRegionNavigationJournal value)
		{
			GoBackCommand.RaiseCanExecuteChanged();
		}

		private void RequestInProgressTask_StatusChanged(object sender, TaskStatusChangedEventArgs e)
		{
			PrintTicketCommand.RaiseCanExecuteChanged();
			PrintLastTicketCommand.RaiseCanExecuteChanged();
		}

		protected override void OnPropertyChanged(object sender, string propertyName)
		{
			base.OnPropertyChanged(sender, propertyName);

			// Form fields affect only CanPrintTicket, while FiscalName is checked by both print
			// predicates.
			switch (propertyName)
			{
				case nameof(DailySalesReportDate):
				case nameof(DailySalesReportNumber):
				case nameof(TicketNumber):
				case nameof(IsDailySalesReportSpecifiedByDate):
					PrintTicketCommand.RaiseCanExecuteChanged();
					break;

				case nameof(FiscalName):
					PrintTicketCommand.RaiseCanExecuteChanged();
					PrintLastTicketCommand.RaiseCanExecuteChanged();
					break;
			}
		}
		
		private async Task OnPrintTicket()
		{
			var cancellationToken = CancellationToken.None;

			// Captured before the await, so the print uses the device and ticket that were current
			// when the command ran.
			var fiscalName = FiscalName;
			var ticketNumber = TicketNumber;

			try
			{
				// Only one of the two report identifiers is set here, chosen by
				// IsDailySalesReportSpecifiedByDate.
				var context = new RecordCopyContext
				{
					TicketNumber = ticketNumber,
				};

				Task task;
				if (IsDailySalesReportSpecifiedByDate)
				{
					context.DailySalesReportDate = DailySalesReportDate;
					task = fiscalManager.PrintRecordCopy(fiscalName, context, cancellationToken);
				}
				else
				{
					context.DailySalesReportNumber = DailySalesReportNumber;
					task = fiscalManager.PrintRecordCopy(fiscalName, context, cancellationToken);
				}

				// Assigned before awaiting, so RequestInProgressTask reports the print as running
				// and the print commands stay disabled until it ends.
				RequestInProgressTask.Task = task;

				// Resumes on the captured context, so the toast and any notification run there.
				await task.ConfigureAwait(true);

				await interactionService.ToastAsync("Kópia dokladu bola úspešne vytlačená.", TimeDuration.VeryShort);
			}
			catch (Exception ex)
			{
				// Any failure, including one from the print task, is logged and shown with the
				// exception message instead of propagating.
				var message = "Nastala chyba pri tlači kópie dokladu.";

				logger.LogError(ex, message);

				var notification = NotificationContext.CreateError(message, ex.Message);
				await interactionService.NotificationAsync(notification);
			}
		}

		/// <summary>
		/// For example, in date mode a date set to tomorrow disables the command. In number mode
		/// DailySalesReportNumber 0 disables it, while number 3 with TicketNumber 5 enables it,
		/// given the role and a fiscal name.
		/// </summary>
		private bool CanPrintTicket() =>
			RequestInProgressTask.IsNotRunning &&
			FiscalName.IsNotNullNorEmpty() &&
			authManager.User.IsInRole(Roles.DailySalesReportCopy) &&
			TicketNumber > 0 &&
			(IsDailySalesReportSpecifiedByDate ? DailySalesReportDate <= DateTime.Now : DailySalesReportNumber > 0);

		private async Task OnPrintLastTicket()
		{
			var cancellationToken = CancellationToken.None;
			var fiscalName = this.FiscalName;

			try
			{
				var task = fiscalManager.PrintLastRecordCopy(fiscalName, cancellationToken);

				// Same tracking as in OnPrintTicket, so both print commands are disabled during
				// the reprint.
				RequestInProgressTask.Task = task;

				await task.ConfigureAwait(true);

				await interactionService.ToastAsync("Kópia posledného dokladu bola úspešne vytlačená.", TimeDuration.VeryShort);
			}
			catch (Exception ex)
			{
				var message = "Nastala chyba pri tlači kópie posledného dokladu.";

				logger.LogError(ex, message);

				var notification = NotificationContext.CreateError(message, ex.Message);
				await interactionService.NotificationAsync(notification);
			}
		}

		/// <summary>
		/// Needs no form input, so only the running state, the fiscal name and the role gate this
		/// command.
		/// </summary>
		private bool CanPrintLastTicket() =>
			RequestInProgressTask.IsNotRunning &&
			FiscalName.IsNotNullNorEmpty() &&
			authManager.User.IsInRole(Roles.DailySalesReportCopy);

		private void OnGoBack() => 
			navigationJournal.GoBack();

		private bool CanGoBack()
		{
			return navigationJournal != null && navigationJournal.CanGoBack;
		}

		/// <summary>
		/// The defaults satisfy CanPrintTicket: date mode with the current time, which is never
		/// after the later DateTime.Now check, and a report number and ticket number of 1, both
		/// above zero.
		/// </summary>
		private void ClearForm()
		{
			IsDailySalesReportSpecifiedByDate = true;
			DailySalesReportDate = DateTime.Now;
			DailySalesReportNumber = 1;
			TicketNumber = 1;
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
			NavigationJournal = navigationContext.NavigationService.Journal;

			authManager.UserChanged += AuthManager_UserContextChanged;
			UpdateUserRights(authManager.User);

			// Resets the form on every navigation in, so values from a previous visit are not
			// kept.
			ClearForm();

			// Nothing is loaded asynchronously here, so Prism may continue at once.
			continuationCallback();
		}

		/// <inheritdoc/>
		public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
		{
			// Clearing the journal re-evaluates GoBackCommand, which stays disabled until the next
			// NavigateTo.
			NavigationJournal = null;

			// Removes the handler added in NavigateTo; without this, each return to the view would
			// add another handler.
			authManager.UserChanged -= AuthManager_UserContextChanged;
			continuationCallback();
		}

		#endregion
	}
}
