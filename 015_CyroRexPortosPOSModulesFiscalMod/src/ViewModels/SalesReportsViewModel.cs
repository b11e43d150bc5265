/*
 * Drives a fiscal sales-report screen where the user picks a report interval by number or by date,
 * or a daily sales report copy by number or by date, and triggers report commands carried out by
 * the fiscal manager. Each command handler follows the same sequence: ask for confirmation, show
 * an activity indicator, run the fiscal call on a worker thread, end the activity, then show a
 * toast; any exception is logged and shown as an error notification. A command can run only with a
 * non-empty FiscalName, the required user role and, for interval and copy commands, valid inputs.
 * CanExecute is refreshed whenever those inputs change. NavigateTo connects the view model to the
 * navigation journal and to user-change events and resets the form, and NavigateFrom disconnects
 * them.
 */
using FluentValidation;
using Microsoft.Extensions.Logging;
using CyroRex.Common.Extensions;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.ComponentModel.Composition;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using static CyroRex.Portos.POS.Resources.FiscalResources;

namespace CyroRex.Portos.POS.Modules.FiscalModule.ViewModels
{
    /// <summary>
    /// The MEF attributes request one shared instance, so field values survive between visits to
    /// the screen; NavigateTo therefore resets the form through ClearForm on each arrival.
    /// </summary>
    [ExportViewModel("SalesReportsViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartRegistrationPolicy(RegistrationPolicy.Singleton)]
    public class SalesReportsViewModel : ViewModelBase, IAsyncNavigationAware
    {
        /// <summary>
        /// Interval selection: report numbers noFrom..noTo are used when isIntervalSetByDate is
        /// false, otherwise dateFrom..dateTo; the values of the unused mode are kept but ignored.
        /// </summary>
        private int noFrom;
        private int noTo;
        private DateTime dateFrom;
        private DateTime dateTo;
        private bool isIntervalSetByDate;
        /// <summary>
        /// Copy lookup: dsrCopyNo is used when isDsrCopySetByDate is false, otherwise dsrCopyDate;
        /// only one of them reaches the copy context.
        /// </summary>
        private int dsrCopyNo;
        private DateTime dsrCopyDate;
        private bool isDsrCopySetByDate;
        /// <summary>
        /// Passed as the first argument to every fiscal manager call; while it is null or empty,
        /// all six report commands are disabled.
        /// </summary>
        private string fiscalName;
        /// <summary>
        /// Set in NavigateTo and cleared to null in NavigateFrom; GoBack is enabled only while a
        /// journal is present.
        /// </summary>
        private IRegionNavigationJournal navigationJournal;
        private readonly IEventAggregator eventAggregator;
        private readonly IAuthManager authManager;
        private readonly IFiscalManager fiscalManager;
        private readonly IInteractionService interactionService;
        private readonly ILogger logger;

        /// <summary>
        /// Each report command pairs an async handler with a CanExecute predicate that reads
        /// FiscalName, the current user's roles and, where relevant, the form values; GoBack is a
        /// plain synchronous command.
        /// </summary>
        public SalesReportsViewModel(ILoggerFactory loggerFactory, IEventAggregator eventAggregator, IAuthManager authManager, IFiscalManager fiscalManager, IInteractionService interactionService)
        {
            this.logger = loggerFactory.CreateLogger<SalesReportsViewModel>();
            this.authManager = authManager;
            this.eventAggregator = eventAggregator;
            this.fiscalManager = fiscalManager;
            this.interactionService = interactionService;

            DoDailySalesReportCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnDoDailySalesReport, CanDoDailySalesReport);
            DoOverviewSalesReportCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnDoOverviewSalesReportAsync, CanDoOverviewSalesReport);
            DoDetailedIntervalSalesReportCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnDoDetailedIntervalSalesReportAsync, CanDoDetailedIntervalSalesReport);
            DoSummaryIntervalSalesReportCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnDoSummaryIntervalSalesReportAsync, CanDoSummaryIntervalSalesReport);
            DoDailySalesReportCopyCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnDoDailySalesReportCopyAsync, CanDoDailySalesReportCopy);
            DoLastDailySalesReportCopyCommand = SingleAsyncRequestDelegateCommand.FromAsyncHandler(OnDoLastDailySalesReportCopyAsync, CanDoLastDailySalesReportCopy);

            GoBackCommand = new DelegateCommand(GoBack, CanGoBack);
        }

        public int NoFrom
        {
            get => noFrom;
            set => SetValue(ref noFrom, value);
        }

        public int NoTo
        {
            get => noTo;
            set => SetValue(ref noTo, value);
        }

        public DateTime DateFrom
        {
            get => dateFrom;
            set => SetValue(ref dateFrom, value);
        }

        public DateTime DateTo
        {
            get => dateTo;
            set => SetValue(ref dateTo, value);
        }

        /// <summary>
        /// Exclusive lower bound for report dates: a date must be strictly later to count as valid,
        /// so an unset DateTime (DateTime.MinValue) is rejected.
        /// </summary>
        public DateTime MinDsrDate => new DateTime(2000, 01, 01);

        public bool IsIntervalSetByDate
        {
            get => isIntervalSetByDate;
            set => SetValue(ref isIntervalSetByDate, value);
        }

        public DateTime DsrCopyDate
        {
            get => dsrCopyDate;
            set => SetValue(ref dsrCopyDate, value);
        }

        public int DsrCopyNo
        {
            get => dsrCopyNo;
            set => SetValue(ref dsrCopyNo, value);
        }

        public bool IsDsrCopySetByDate
        {
            get => isDsrCopySetByDate;
            set => SetValue(ref isDsrCopySetByDate, value);
        }

        public string FiscalName
        {
            get => fiscalName;
            private set => SetValue(ref fiscalName, value);
        }

        /// <summary>
        /// The setter acts only on a real change and then refreshes GoBackCommand, whose CanExecute
        /// depends on the journal.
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

        public SingleAsyncRequestDelegateCommand DoDailySalesReportCommand { get; }
        public SingleAsyncRequestDelegateCommand DoOverviewSalesReportCommand { get; }
        public SingleAsyncRequestDelegateCommand DoSummaryIntervalSalesReportCommand { get; }
        public SingleAsyncRequestDelegateCommand DoDetailedIntervalSalesReportCommand { get; }
        public SingleAsyncRequestDelegateCommand DoDailySalesReportCopyCommand { get; }
        public SingleAsyncRequestDelegateCommand DoLastDailySalesReportCopyCommand { get; }
        public DelegateCommand GoBackCommand { get; }

        /// <summary>
        /// Runs the base handling first, then maps each changed input to the commands whose
        /// CanExecute reads it. For example, a change to NoTo refreshes only the detailed and
        /// summary interval commands, and a change to DsrCopyDate refreshes only the
        /// copy-by-number-or-date command. FiscalName and user changes are not handled here;
        /// UpdateUserRights refreshes all commands for them.
        /// </summary>
        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            switch (propertyName)
            {
                case nameof(NoFrom):
                case nameof(NoTo):
                case nameof(DateFrom):
                case nameof(DateTo):
                case nameof(IsIntervalSetByDate):
                    DoDetailedIntervalSalesReportCommand.RaiseCanExecuteChanged();
                    DoSummaryIntervalSalesReportCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(DsrCopyNo):
                case nameof(DsrCopyDate):
                case nameof(IsDsrCopySetByDate):
                    DoDailySalesReportCopyCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        private void OnNavigationJournalChanged(IRegionNavigationJournal oldValue, IRegionNavigationJournal value)
        {
            GoBackCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Marshals to the UI thread so that FiscalName updates and CanExecute notifications happen
        /// there, whichever thread raised UserChanged.
        /// </summary>
        private void AuthManager_UserContextChanged(Principal user)
        {
            DispatcherHelper.InvokeOnUI(() => UpdateUserRights(user));
        }

        /// <summary>
        /// Only an authenticated identity updates FiscalName; otherwise the previous value stays.
        /// All commands are re-evaluated in either case, because their role checks read
        /// authManager.User afresh.
        /// </summary>
        private void UpdateUserRights(Principal user)
        {
            var identity = user.Identity;

            if (identity.IsAuthenticated)
            {
                FiscalName = identity.GetDefaultFiscalName();    
            }

            RaiseAllFiscalCommandsCanExecuteChanged();
        }

        private void RaiseAllFiscalCommandsCanExecuteChanged()
        {
            DoDailySalesReportCommand.RaiseCanExecuteChanged();
            DoDetailedIntervalSalesReportCommand.RaiseCanExecuteChanged();
            DoOverviewSalesReportCommand.RaiseCanExecuteChanged();
            DoSummaryIntervalSalesReportCommand.RaiseCanExecuteChanged();
            DoDailySalesReportCopyCommand.RaiseCanExecuteChanged();
            DoLastDailySalesReportCopyCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Unlike the other handlers, this one receives a DailySalesReport from the fiscal manager,
        /// publishes it through the event aggregator and awaits its success toast.
        /// </summary>
        private async Task OnDoDailySalesReport()
        {
            ActivityContext activity = null;

            try
            {
                var confirmationContext = new ConfirmationContext()
                {
                    Level = NotificationLevel.Warning,
                    Title = DailySalesReport_Title,
                    Content = DailySalesReport_Confirmation_Message,
                    Callback = null,
                    OkActionText = DailySalesReport_Confirmation_Primary
                };

                var confirmation = await interactionService.ConfirmationAsync(confirmationContext).ConfigureAwait(true);

                // Declining returns before any activity indicator exists, so there is nothing to
                // end.
                if (confirmation.Confirmed == false)
                {
                    return;
                }

                // The activity is created only after confirmation; if anything fails before this
                // assignment, it stays null, which is why the catch block uses a null-conditional
                // call.
                activity = await interactionService.ActivityAsync(DailySalesReport_Activity_Message, Constants.PrintIcon).ConfigureAwait(true);

                // Task.Run keeps the fiscal call off the UI thread, and ConfigureAwait(true)
                // resumes on the captured context so the UI calls that follow run there.
                // FiscalName is read inside the lambda, on the worker thread.
                var dailySalesReport = await Task.Run<DailySalesReport>(() => fiscalManager.PerformDailySalesReport(FiscalName, CancellationToken.None)).ConfigureAwait(true);

                // Subscribers to DailySalesReportCreated receive the report object produced by the
                // fiscal manager.
                eventAggregator.GetEvent<DailySalesReportCreated>().Publish(dailySalesReport);

                activity.EndActivity();

                await interactionService.ToastAsync(DailySalesReport_Success_Message, TimeDuration.Long).ConfigureAwait(true);
            }
            catch(Exception ex)
            {
                // Ends the indicator if it was started, then logs the full exception and shows the
                // user the resource message together with the exception's message.
                activity?.EndActivity();

                var message = DailySalesReport_Error_Message;
                logger.LogError(ex, message);
                var notification = NotificationContext.CreateError(message, ex.Message);
                await interactionService.NotificationAsync(notification).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Requires the OpenCashDrawer role rather than one of the fiscal print roles used by the
        /// other commands.
        /// </summary>
        private bool CanDoDailySalesReport()
        {
            return FiscalName.IsNotNullNorEmpty() && authManager.User.IsInRole(Roles.OpenCashDrawer);
        }

        private async Task OnDoOverviewSalesReportAsync()
        {
            ActivityContext activity = null;

            try
            {
                var confirmationContext = new ConfirmationContext()
                {
                    Level = NotificationLevel.Warning,
                    Title = OverviewSalesReport_Title,
                    Content = OverviewSalesReport_Confirmation_Message,
                    OkActionText = OverviewSalesReport_Confirmation_Primary
                };

                var confirmation = await interactionService.ConfirmationAsync(confirmationContext).ConfigureAwait(true);

                if (confirmation.Confirmed == false)
                {
                    return;
                }

                activity = await interactionService.ActivityAsync(OverviewSalesReport_Activity_Message, Constants.PrintIcon).ConfigureAwait(true);

                // FiscalName is copied before Task.Run, so the worker uses the value current when
                // the command ran even if a user change updates the property meanwhile.
                var fiscalName = FiscalName;
                // No cancellation is supported: the fiscal call always receives
                // CancellationToken.None.
                CancellationToken cancellationToken = CancellationToken.None;

                await Task.Run(() => fiscalManager.PrintOverviewSalesReport(fiscalName, cancellationToken)).ConfigureAwait(true);

                activity.EndActivity();

                // The toast task is discarded and not awaited, so the handler completes without
                // waiting for the toast.
                _ = interactionService.ToastAsync(OverviewSalesReport_Success_Message, TimeDuration.Long);
            }
            catch (Exception ex)
            {
                activity?.EndActivity();

                var message = OverviewSalesReport_Error_Message;
                logger.LogError(ex, message);
                var notification = NotificationContext.CreateError(message, ex.Message);
                await interactionService.NotificationAsync(notification).ConfigureAwait(true);
            }
        }
        private bool CanDoOverviewSalesReport()
        {
            return FiscalName.IsNotNullNorEmpty() && authManager.User.IsInRole(Roles.FiscalPrintOverviewSalesReport);
        }

        /// <summary>
        /// FiscalName is captured before the confirmation dialog, so the value at command start is
        /// used even if it changes while the dialog is open.
        /// </summary>
        private async Task OnDoDetailedIntervalSalesReportAsync()
        {
            var fiscalName = FiscalName;
            var cancellationToken = CancellationToken.None;
            ActivityContext activity = null;

            try
            {
                var confirmationContext = new ConfirmationContext()
                {
                    Level = NotificationLevel.Warning,
                    Title = DetailedIntervalSalesReport_Title,
                    Content = DetailedIntervalSalesReport_Confirmation_Message,
                    OkActionText = DetailedIntervalSalesReport_Confirmation_Primary
                };

                var confirmation = await interactionService.ConfirmationAsync(confirmationContext).ConfigureAwait(true);

                if (confirmation.Confirmed == false)
                {
                    return;
                }

                activity = await interactionService.ActivityAsync(DetailedIntervalSalesReport_Activity_Message, Constants.PrintIcon).ConfigureAwait(true);

                // The interval mode is read after confirmation, so it reflects the form as it is
                // when the user confirms.
                if (IsIntervalSetByDate)
                {
                    // Expands the end date to the last millisecond of its day. For example, a
                    // DateTo of 14:30 becomes 00:00 of that day via Date, 00:00 of the next day
                    // via AddDays(1), and 23:59:59.999 of the original day after
                    // AddMilliseconds(-1). DateFrom.Date starts at midnight, so both end days are
                    // covered whole.
                    var dateTo = DateTo.Date.AddDays(1).AddMilliseconds(-1);
                    var context = new IntervalSalesReportContext(from: DateFrom.Date, to: dateTo);
                    await Task.Run(() => fiscalManager.PrintDetailedIntervalSalesReport(fiscalName, context, cancellationToken)).ConfigureAwait(true);
                }
                else
                {
                    // In number mode, NoFrom and NoTo are passed unchanged;
                    // IsSalesReportIntervalValid has already required 0 < NoFrom <= NoTo.
                    var context = new IntervalSalesReportContext(from: NoFrom, to: NoTo);
                    await Task.Run(() => fiscalManager.PrintDetailedIntervalSalesReport(fiscalName, context, cancellationToken)).ConfigureAwait(true);
                }
                activity.EndActivity();

                _ = interactionService.ToastAsync(DetailedIntervalSalesReport_Success_Message, TimeDuration.Long);
            }
            catch (Exception ex)
            {
                activity?.EndActivity();

                var message = DetailedIntervalSalesReport_Error_Message;
                logger.LogError(ex, message);
                var notification = NotificationContext.CreateError(message, ex.Message);
                await interactionService.NotificationAsync(notification).ConfigureAwait(true);
            }
        }
        /// <summary>
        /// All three conditions must hold: a fiscal name, a valid interval in the current mode, and
        /// the detailed-interval print role.
        /// </summary>
        private bool CanDoDetailedIntervalSalesReport()
        {
            return FiscalName.IsNotNullNorEmpty()
                && IsSalesReportIntervalValid()
                && authManager.User.IsInRole(Roles.FiscalPrintDetailedIntervalSalesReport);
        }

        /// <summary>
        /// Mirrors the detailed interval handler step for step, including the end-of-day expansion;
        /// only the fiscal manager method differs.
        /// </summary>
        private async Task OnDoSummaryIntervalSalesReportAsync()
        {
            var fiscalName = FiscalName;
            var cancellationToken = CancellationToken.None;
            ActivityContext activity = null;

            try
            {
                var confirmationContext = new ConfirmationContext()
                {
                    Level = NotificationLevel.Warning,
                    Title = SummaryIntervalSalesReport_Title,
                    Content = SummaryIntervalSalesReport_Confirmation_Message,
                    OkActionText = SummaryIntervalSalesReport_Confirmation_Primary
                };

                var confirmation = await interactionService.ConfirmationAsync(confirmationContext).ConfigureAwait(true);

                if (confirmation.Confirmed == false)
                {
                    return;
                }

                activity = await interactionService.ActivityAsync(SummaryIntervalSalesReport_Activity_Message, Constants.PrintIcon).ConfigureAwait(true);

                if (IsIntervalSetByDate)
                {
                    // Same end-of-day expansion as the detailed report: the whole of DateTo's day
                    // is included.
                    var dateTo = DateTo.Date.AddDays(1).AddMilliseconds(-1);
                    var context = new IntervalSalesReportContext(from: DateFrom.Date, to: dateTo);
                    await Task.Run(() => fiscalManager.PrintSummaryIntervalSalesReport(fiscalName, context, cancellationToken)).ConfigureAwait(true);
                }
                else
                {
                    var context = new IntervalSalesReportContext(from: NoFrom, to: NoTo);
                    await Task.Run(() => fiscalManager.PrintSummaryIntervalSalesReport(fiscalName, context, cancellationToken)).ConfigureAwait(true);
                }

                activity.EndActivity();

                _ = interactionService.ToastAsync(SummaryIntervalSalesReport_Success_Message, TimeDuration.Long);
            }
            catch (Exception ex)
            {
                activity?.EndActivity();

                var message = SummaryIntervalSalesReport_Error_Message;
                logger.LogError(ex, message);
                var notification = NotificationContext.CreateError(message, ex.Message);
                await interactionService.NotificationAsync(notification).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Same checks as the detailed command, except that it requires the summary-interval print
        /// role.
        /// </summary>
        private bool CanDoSummaryIntervalSalesReport()
        {
            return FiscalName.IsNotNullNorEmpty()
                && IsSalesReportIntervalValid()
                && authManager.User.IsInRole(Roles.FiscalPrintSummaryIntervalSalesReport);
        }

        /// <summary>
        /// Checks only the fields of the active mode. In number mode, 3..5 and 4..4 pass, while
        /// 0..5 fails because NoFrom must be positive, and 5..3 fails because the bounds are
        /// reversed. In date mode, DateFrom must be later than MinDsrDate and not after DateTo;
        /// equal dates pass as a single-day interval.
        /// </summary>
        private bool IsSalesReportIntervalValid()
        {
            if (IsIntervalSetByDate)
            {
                return DateFrom > MinDsrDate && DateFrom <= DateTo;
            }

            return NoFrom > 0 && NoFrom <= NoTo;
        }

        /// <summary>
        /// Prints a copy of one daily sales report, chosen either by its number or by its date.
        /// </summary>
        private async Task OnDoDailySalesReportCopyAsync()
        {
            var fiscalName = FiscalName;
            var cancellationToken = CancellationToken.None;
            ActivityContext activity = null;

            try
            {
                var confirmationContext = new ConfirmationContext()
                {
                    Level = NotificationLevel.Warning,
                    Title = DailySalesReportCopy_Title,
                    Content = DailySalesReportCopy_Confirmation_Message,
                    OkActionText = DailySalesReportCopy_Confirmation_Primary
                };

                var confirmation = await interactionService.ConfirmationAsync(confirmationContext).ConfigureAwait(true);

                if (confirmation.Confirmed == false)
                {
                    return;
                }

                activity = await interactionService.ActivityAsync(DailySalesReportCopy_Activity_Message, Constants.PrintIcon).ConfigureAwait(true);

                // Each branch fills only one property of the copy context: the date or the number,
                // never both.
                if (IsDsrCopySetByDate)
                {
                    var context = new DailySalesReportCopyContext()
                    {
                        DailySalesReportDate = DsrCopyDate
                    };

                    await Task.Run(() => fiscalManager.PrintDailySalesReportCopy(fiscalName, context, cancellationToken)).ConfigureAwait(true);
                }
                else
                {
                    var context = new DailySalesReportCopyContext()
                    {
                        DailySalesReportNumber = DsrCopyNo
                    };

                    await Task.Run(() => fiscalManager.PrintDailySalesReportCopy(fiscalName, context, cancellationToken)).ConfigureAwait(true);
                }

                activity.EndActivity();

                _ = interactionService.ToastAsync(DailySalesReportCopy_Success_Message, TimeDuration.Long);
            }
            catch (Exception ex)
            {
                activity?.EndActivity();

                var message = DailySalesReportCopy_Error_Message;
                logger.LogError(ex, message);
                var notification = NotificationContext.CreateError(message, ex.Message);
                await interactionService.NotificationAsync(notification).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Uses the same role as the last-copy command, plus a valid lookup value for the current
        /// mode.
        /// </summary>
        private bool CanDoDailySalesReportCopy()
        {
            return FiscalName.IsNotNullNorEmpty()
                && IsDsrCopyLookupValid()
                && authManager.User.IsInRole(Roles.FiscalPrintDailySalesReportCopy);
        }

        /// <summary>
        /// In number mode, DsrCopyNo must be at least 1, so the value 0 is rejected. In date mode,
        /// DsrCopyDate must be later than MinDsrDate, so an unset date is rejected.
        /// </summary>
        private bool IsDsrCopyLookupValid()
        {
            if (IsDsrCopySetByDate == false)
            {
                return DsrCopyNo > 0;
            }

            return DsrCopyDate > MinDsrDate;
        }

        /// <summary>
        /// Needs no form input: the fiscal manager is asked for the last daily sales report copy
        /// under the captured fiscal name.
        /// </summary>
        private async Task OnDoLastDailySalesReportCopyAsync()
        {
            var fiscalName = FiscalName;
            var cancellationToken = CancellationToken.None;
            ActivityContext activity = null;

            try
            {
                var confirmationContext = new ConfirmationContext()
                {
                    Level = NotificationLevel.Warning,
                    Title = LastDailySalesReportCopy_Title,
                    Content = LastDailySalesReportCopy_Confirmation_Message,
                    OkActionText = LastDailySalesReportCopy_Confirmation_Primary
                };

                var confirmation = await interactionService.ConfirmationAsync(confirmationContext).ConfigureAwait(true);

                if (confirmation.Confirmed == false)
                {
                    return;
                }

                activity = await interactionService.ActivityAsync(LastDailySalesReportCopy_Activity_Message, Constants.PrintIcon).ConfigureAwait(true);

                await Task.Run(() => fiscalManager.PrintLastDailySalesReportCopy(fiscalName, cancellationToken)).ConfigureAwait(true);

                activity.EndActivity();

                _ = interactionService.ToastAsync(LastDailySalesReportCopy_Success_Message, TimeDuration.Long);
            }
            catch (Exception ex)
            {
                activity?.EndActivity();

                var message = LastDailySalesReportCopy_Error_Message;
                logger.LogError(ex, message);
                var notification = NotificationContext.CreateError(message, ex.Message);
                await interactionService.NotificationAsync(notification).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Has no input check, unlike the copy-by-number-or-date command; only the fiscal name and
        /// the copy role matter.
        /// </summary>
        private bool CanDoLastDailySalesReportCopy()
        {
            return FiscalName.IsNotNullNorEmpty() && authManager.User.IsInRole(Roles.FiscalPrintDailySalesReportCopy);
        }

        /// <summary>
        /// Reached through GoBackCommand, whose CanGoBack is false while the journal is null.
        /// </summary>
        private void GoBack()
        {
            NavigationJournal.GoBack();
        }

        private bool CanGoBack()
        {
            // A missing journal yields false instead of throwing.
            return NavigationJournal?.CanGoBack ?? false;
        }

        /// <summary>
        /// Resets the form to number mode with 1..1 and copy number 1, which passes both validity
        /// checks. The dates are set to now, so switching to date mode is also valid at once. Each
        /// assignment goes through the property setters, so the affected commands refresh their
        /// CanExecute as a side effect.
        /// </summary>
        private void ClearForm()
        {
            var now = DateTime.Now;

            IsIntervalSetByDate = false;
            NoFrom = 1;
            NoTo = 1;
            DateFrom = now;
            DateTo = now;

            DsrCopyDate = now;
            DsrCopyNo = 1;
            IsDsrCopySetByDate = false;
        }

        #region Aware

        /// <summary>
        /// Always true, so the shared instance is reused for every navigation request to this view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }
        
        /// <summary>
        /// The order matters: the journal is set first so GoBack can refresh; the subscription
        /// catches later user changes; UpdateUserRights applies the current user at once because
        /// the event fires only on later changes; the form is then reset; and the callback runs
        /// last, once setup is complete.
        /// </summary>
        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            NavigationJournal = navigationContext.NavigationService.Journal;

            // Paired with the unsubscription in NavigateFrom, so the handler is attached only
            // while the view is navigated to.
            authManager.UserChanged += AuthManager_UserContextChanged;

            UpdateUserRights(authManager.User);

            ClearForm();

            continuationCallback.Invoke();
        }

        /// <summary>
        /// Detaches from user changes so the inactive view model stops updating, and clears the
        /// journal, which disables GoBack through the NavigationJournal setter.
        /// </summary>
        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            authManager.UserChanged -= AuthManager_UserContextChanged;

            NavigationJournal = null;

            continuationCallback.Invoke();
        }

        #endregion
    }
}
