/*
 * Drives a statistics screen. On navigation it reads the current user's rights, then loads two
 * lists in parallel: the daily sales reports for the user's default fiscal name and the active
 * users, which serve as filter choices. It then fetches statistics through the stats service and
 * pushes the result into every chart and summary view model held in one ordered array. The same
 * array, in the same order, is walked to build a text export, which is either printed as a
 * nonfiscal record on the fiscal device or written to a text file. Role checks switch the filter,
 * export and extra sections on or off. The user-changed handler is attached in NavigateTo and
 * detached in NavigateFrom, so rights follow the logged-in user only while the view is shown.
 */
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.NData.Extensions;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels;
using CyroRex.Portos.POS.Modules.StatisticsModule.Services;
using CyroRex.Portos.POS.Infrastructure.Controls.Filters;
using Prism;
using Prism.Commands;
using Prism.Regions;
using System.ComponentModel.Composition;
using System.Text;
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Common.Extensions;
using CyroRex.Threading.Tasks.Extensions;
using Microsoft.Extensions.Logging;
using CyroRex.Collections.Extensions;
using CyroRex.Portos.POS.Modules.StatisticsModule.Helpers;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    /// <summary>
    /// Exported as a shared, singleton part, so one instance keeps its filter selections and loaded
    /// data across repeated navigations to the view.
    /// </summary>
    [ExportViewModel(nameof(StatsViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartRegistrationPolicy(RegistrationPolicy.Singleton)]
    class StatsViewModel : ViewModelBase, IAsyncNavigationAware
    {
        /// <summary>
        /// Every chart and stats view model is injected rather than created here; the constructor
        /// only stores them and gathers them into statsViewModels.
        /// </summary>
        public StatsViewModel(ArticleCategoriesChart articleCategoriesChart,
            CustomersChart customersChart,
            HourlySalesChart hourlySalesChart,
            PaymentTypesChart paymentTypesChart,
            UsersChart usersChart,
            UsersDiscountChart usersDiscountChart,
            UserTicketsCountChart userTicketsCountChart,
            UserQuantitiesChart userQuantitiesChart,
            UserPaymentsCharts userPaymentsCharts,
            VatAmountsChart vatAmountsChart,
            StocksChart stocksChart,
            TotalAmountStatsViewModel totalAmountStatsViewModel,
            PluByArticleCategoryStats pluByArticleCategoryStats,
            PluByUserStats pluByUserStats,
            ILoggerFactory loggerFactory,            
            IStatsService statsService,
            IAuthManager authManager,
            IInteractionService interactionService,
            IFileInteractionService fileInteractionService,
            IMenuManager menuManager,
            IUserManager userManager,
            IFiscalManager fiscalManager,
            IDailySalesReportManager dsrManager
            )
        {
            logger = loggerFactory.CreateLogger<StatsViewModel>();
            this.statsService = statsService;
            this.authManager = authManager;
            this.interactionService = interactionService;
            this.fileInteractionService = fileInteractionService;
            this.menuManager = menuManager;
            this.userManager = userManager;
            this.fiscalManager = fiscalManager;
            this.dsrManager = dsrManager;


            // These three are created locally instead of injected; StatsRange is also placed in
            // statsViewModels, so it receives loaded data and contributes export text like the
            // charts do.
            DateRangeSelector = new DsrRangeSelectViewModel();
            UsersFilter = new FilterCategoryViewModel<UserProfile>() { FilterCategoryName = "Pracovníci" };
            StatsRange = new StatsRangeViewModel();

            this.articleCategoriesChart = articleCategoriesChart;
            this.customersChart = customersChart;
            hourlyChart = hourlySalesChart;
            this.paymentTypesChart = paymentTypesChart;
            this.usersChart = usersChart;
            this.usersDiscountChart = usersDiscountChart;
            this.userTicketsCountChart = userTicketsCountChart;
            this.userQuantitiesChart = userQuantitiesChart;
            UserPaymentCharts = userPaymentsCharts;
            VatAmountsChart = vatAmountsChart;
            this.stocksChart = stocksChart;
            TotalAmountStats = totalAmountStatsViewModel;
            PLUsByArticleCategoryStats = pluByArticleCategoryStats;
            PLUsByUserStats = pluByUserStats;

            // Order matters here: ApplyStats fills the entries in this order and GetPrintOutput
            // concatenates their exports in this order. Moving an entry therefore moves its
            // section in the printed and saved text.
            statsViewModels = new IStatisticsViewModel[]
            {
                StatsRange,
                TotalAmountStats,
                paymentTypesChart,
                VatAmountsChart,
                usersChart,
                usersDiscountChart,
                UserPaymentCharts,
                userTicketsCountChart,
                userQuantitiesChart,
                PLUsByUserStats,
                articleCategoriesChart,
                stocksChart,
                customersChart,
                hourlyChart,
                PLUsByArticleCategoryStats
            };

            GoBackCommand = new DelegateCommand(OnGoBack);
            LoadStatsCommand = DelegateCommand.FromAsyncHandler(OnLoadStats);
            // The enabled state of these two commands is not tracked automatically; it is
            // refreshed by StatsViewModel_PropertyChanged and by UpdateUserRights.
            PrintStatsCommand = DelegateCommand.FromAsyncHandler(OnPrintStats, CanPrintStats);
            SaveToFileCommand = DelegateCommand.FromAsyncHandler(OnSaveToFile, CanExportStats);
            ToggleIsFilterExpandedCommand = new DelegateCommand(OnToggleIsFilterExpanded);

            // Listening to its own PropertyChanged lets the export commands re-evaluate CanExecute
            // whenever the export right flips.
            PropertyChanged += StatsViewModel_PropertyChanged;
        }

        public DelegateCommand LoadStatsCommand { get; }
        public DelegateCommand PrintStatsCommand { get; }
        public DelegateCommand SaveToFileCommand { get; }
        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand ToggleIsFilterExpandedCommand { get; }


        public IDsrRangeSelectViewModel DateRangeSelector { get; }
        public IFilterCategoryViewModel<UserProfile> UsersFilter { get; }

        /// <summary>
        /// Charts are exposed to the view through their interfaces, while the concrete instances
        /// stay in private fields.
        /// </summary>
        public IMoneyPieChartViewModel ArticleCategoriesChart => articleCategoriesChart;
        public IMoneyPieChartViewModel CustomersChart => customersChart;
        public IHourlyChartViewModel HourlyChart => hourlyChart;
        public IMoneyPieChartViewModel PaymentTypesChart => paymentTypesChart;
        public IMoneyPieChartViewModel UsersChart => usersChart;
        public UsersDiscountChart UsersDiscountChart => usersDiscountChart;
        public IIntegerPieChartViewModel UserTicketsCountChart => userTicketsCountChart;
        public IDecimalPieChartViewModel UserQuantitiesChart => userQuantitiesChart;
        public UserPaymentsCharts UserPaymentCharts { get; }
        public VatAmountsChart VatAmountsChart { get; }
        public IMoneyPieChartViewModel StocksChart => stocksChart;
        public IStatsRangeViewModel StatsRange { get; }
        public ITotalAmountStatsViewModel TotalAmountStats { get; }
        public PluByArticleCategoryStats PLUsByArticleCategoryStats { get; }
        public PluByUserStats PLUsByUserStats { get; }

        /// <summary>
        /// Toggled by ToggleIsFilterExpandedCommand and forced closed at the start of every load.
        /// </summary>
        public bool IsFilterExpanded
        {
            get => isFilterExpanded;
            set => SetValue(ref isFilterExpanded, value);
        }

        public bool IsFilterEnabled
        {
            get => isFilterEnabled;
            private set => SetValue(ref isFilterEnabled, value);
        }

        public bool IsStatsExportEnabled
        {
            get => isStatsExportEnabled;
            private set => SetValue(ref isStatsExportEnabled, value);
        }

        public bool IsPlusSectionEnabled
        {
            get => isPlusSectionEnabled;
            private set => SetValue(ref isPlusSectionEnabled, value);
        }

        public string FiscalName
        {
            get => fiscalName;
            private set => SetValue(ref fiscalName, value);
        }


        /// <summary>
        /// Only IsStatsExportEnabled is handled here. FiscalName also feeds CanPrintStats, but that
        /// case is covered by UpdateUserRights, which raises PrintStatsCommand itself after setting
        /// it.
        /// </summary>
        private void StatsViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsStatsExportEnabled))
            {
                PrintStatsCommand.RaiseCanExecuteChanged();
                SaveToFileCommand.RaiseCanExecuteChanged();
            }
        }

        private void StatsExportTask_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            LoadStatsCommand.RaiseCanExecuteChanged();
            PrintStatsCommand.RaiseCanExecuteChanged();
            SaveToFileCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Rights updates set bound properties and raise command state, so they are marshalled to
        /// the UI thread.
        /// </summary>
        private void AuthManager_UserContextChanged(Principal user)
        {
            DispatcherHelper.InvokeOnUI(() => UpdateUserRights(user));
        }

        private void OnToggleIsFilterExpanded() => IsFilterExpanded = !IsFilterExpanded;

        /// <summary>
        /// The token is None, so a running load cannot be cancelled. The method collapses the
        /// filter panel, shows an activity overlay, runs the query on the thread pool and applies
        /// the result. When the query fails, the charts keep whatever data they held before, and
        /// the user gets an error notification instead.
        /// </summary>
        private async Task OnLoadStats()
        {
            var cancellationToken = CancellationToken.None;
            ActivityContext activity = default(ActivityContext);

            IsFilterExpanded = false;

            try
            {
                activity = await interactionService.ActivityAsync("Počkajte prosím, prebieha kalkulácia").ConfigureAwait(true);

                // Task.Run keeps the service call off the UI thread. ConfigureAwait(true) resumes
                // on the captured context, so ApplyStats updates the bound view models there.
                var stats = await Task.Run(() => ExecuteLoadStats(cancellationToken)).ConfigureAwait(true);

                ApplyStats(stats);

                activity.EndActivity();
            }
            catch (Exception e)
            {
                // activity is still null if ActivityAsync itself threw, which is why the call is
                // null-conditional here but not in the try block.
                activity?.EndActivity();

                var message = StatsUiMessages.lbl_statsView_loadingError;
                logger.LogError(e, message);
                var notification = NotificationContext.CreateError(message, e.Message);
                // The notification task is not awaited, so the handler returns as soon as it has
                // been started.
                Interactivity.NotificationAsync(notification);
            }
        }

        /// <summary>
        /// Reads the current selections when called and builds a StatsFilter from the selected
        /// reports plus the selected users' UserName values; users are passed to the service by
        /// name only.
        /// </summary>
        private Task<IStats> ExecuteLoadStats(CancellationToken cancellationToken)
        {
            var dailySalesReports = DateRangeSelector.SelectedDailySalesReports;
            var usersFilter = UsersFilter.SelectedItems.Select(user => user.UserName)
                                    .ToList();

            var statsFilter = new StatsFilter()
            {
                DailySalesReports = dailySalesReports,
                UsersFilter = usersFilter,
            };

            return statsService.GetStatsAsync(statsFilter, cancellationToken);
        }

        /// <summary>
        /// The report query matches FiscalName, so UpdateUserRights must have set it first;
        /// NavigateTo keeps that order. Both lists are assigned only after both loads finish, so if
        /// either load throws, WhenAll rethrows and neither selector is updated.
        /// </summary>
        private async Task EnsureFilterData(CancellationToken cancellationToken)
        {
            var dsrQuery = new DailySalesReportQuery();
            dsrQuery.Filter.FiscalName.Equal(FiscalName);

            var dsrTask = Task.Run(() => dsrManager.GetAllAsync(dsrQuery, cancellationToken));
            var usersTask = Task.Run(() => userManager.GetAllActiveAsync(cancellationToken));

            await Task.WhenAll(dsrTask, usersTask).ConfigureAwait(true);

            // Reading Result does not block here, because WhenAll has already completed both
            // tasks.
            DateRangeSelector.SetData(dsrTask.Result);
            UsersFilter.Items = usersTask.Result.ToList();
        }

        /// <summary>
        /// Builds the export text on the UI thread and only then prints it on the thread pool. The
        /// success toast is shown only after the overlay has ended; failures end the overlay, log
        /// the error and show a notification.
        /// </summary>
        private async Task OnPrintStats()
        {
            var cancellationToken = CancellationToken.None;
            ActivityContext activity = default(ActivityContext);

            try
            {
                activity = await interactionService.ActivityAsync("Počkajte prosím, tlač štatistík prebieha.", "icon-printer").ConfigureAwait(true);

                var output = GetPrintOutput();
                var context = new NonfiscalRecordContext()
                {
                    RecordBody = output,
                };

                await Task.Run(() => fiscalManager.PrintNonfiscalRecord(fiscalName, context, cancellationToken)).ConfigureAwait(true);

                activity.EndActivity();

                await interactionService.ToastAsync("Štatistika bola úspešne vytlačená.").ConfigureAwait(true);
            }
            catch (Exception e)
            {
                activity?.EndActivity();

                var message = StatsUiMessages.lbl_statsView_printingError;
                logger.LogError(e, message);
                var notification = NotificationContext.CreateError(message, e.Message);
                interactionService.NotificationAsync(notification);
            }
        }

        /// <summary>
        /// Printing needs both the export role and a non-empty fiscal name, whereas saving to a
        /// file (CanExportStats) needs only the role.
        /// </summary>
        private bool CanPrintStats() => IsStatsExportEnabled && FiscalName.IsNotNullNorEmpty();

        /// <summary>
        /// The save dialog comes before any overlay. If the user cancels it, the method returns
        /// with no activity, toast or error. filePath is filled by the dialog through ref.
        /// </summary>
        private async Task OnSaveToFile()
        {
            string filePath = default;

            var cancellationToken = CancellationToken.None;
            ActivityContext activity = default;

            var saveFilter = new FileExtensionFilter("Textový súbor", "TXT");
            if (!fileInteractionService.RaiseSaveFileDialog(ref filePath, "Zvoľte súbor pre uloženie štatistiky", saveFilter))
                return;

            try
            {
                activity = await interactionService.ActivityAsync("Počkajte prosím, ukladanie štatistík do súboru prebieha.", "icon-doc").ConfigureAwait(true);

                var text = GetPrintOutput();

                await Task.Run(() => FileHelper.PrintToFileAsync(filePath, text)).ConfigureAwait(true);

                activity.EndActivity();

                await interactionService.ToastAsync("Štatistika bola úspešne uložená.").ConfigureAwait(true);
            }
            catch (Exception e)
            {
                activity?.EndActivity();

                var message = StatsUiMessages.lbl_statsView_saveToFileError;
                logger.LogError(e, message);
                var notification = NotificationContext.CreateError(message, e.Message);
                interactionService.NotificationAsync(notification);
            }
        }

        private bool CanExportStats() => IsStatsExportEnabled;

        /// <summary>
        /// Uses the journal captured in NavigateTo; NavigateFrom sets it to null.
        /// </summary>
        private void OnGoBack() => navigationJournal.GoBack();
        private bool CanGoBack() => navigationJournal.CanGoBack;

        private void ApplyStats(IStats stats)
        {
            statsViewModels.ForEach(vm => vm.SetData(stats));
        }

        /// <summary>
        /// Each view model renders its own section and receives the current authManager.User. A
        /// null result is skipped, so a view model can leave itself out. For example, if three of
        /// the fifteen return null, the text holds the other twelve sections in array order.
        /// </summary>
        private string GetPrintOutput()
        {
            var user = authManager.User;

            var sb = new StringBuilder();

            foreach (var statsViewModel in statsViewModels)
            {
                var output = statsViewModel.GetStatsExport(user);

                if (output != null)
                    sb.Append(output);
            }

            return sb.ToString();
        }

        /// <summary>
        /// For an authenticated user, the fiscal name and all three role flags are taken from the
        /// principal. Otherwise the flags are cleared, but FiscalName keeps its previous value.
        /// PrintStatsCommand is raised at the end because FiscalName changes do not pass through
        /// the PropertyChanged hook.
        /// </summary>
        private void UpdateUserRights(Principal user)
        {
            var identity = user.Identity;

            if (identity.IsAuthenticated)
            {
                FiscalName = identity.GetDefaultFiscalName();
                IsFilterEnabled = user.IsInRole(Roles.PosStatisticsFilterModify);
                IsStatsExportEnabled = user.IsInRole(Roles.PosStatisticsExport);
                IsPlusSectionEnabled = user.IsInRole(Roles.PosStatisticsPlusView);
            }
            else
            {
                IsFilterEnabled = false;
                IsStatsExportEnabled = false;
                IsPlusSectionEnabled = false;
            }

            PrintStatsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Always returns true, so navigation reuses this single instance instead of creating a new
        /// view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        /// <summary>
        /// Steps run in a fixed order: capture the journal, subscribe to user changes, then apply
        /// rights, which sets the FiscalName that EnsureFilterData queries with. The filter data
        /// loads asynchronously, and continuationCallback runs right away without waiting for it.
        /// Once the data has arrived, the date selection is reset and stats are loaded; OnLoadStats
        /// is not awaited and handles its own errors.
        /// </summary>
        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            navigationJournal = navigationContext.NavigationService.Journal;
            authManager.UserChanged += AuthManager_UserContextChanged;

            UpdateUserRights(authManager.User);

            EnsureFilterData(CancellationToken.None)
                .OnSuccess(() =>
                {
                    DateRangeSelector.ResetSelection();
                    OnLoadStats();
                });

            continuationCallback.Invoke();
        }

        /// <summary>
        /// Detaching the handler stops rights updates while the view is off-screen, and pairs each
        /// NavigateTo subscription with one removal.
        /// </summary>
        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            authManager.UserChanged -= AuthManager_UserContextChanged;
            navigationJournal = null;
            continuationCallback.Invoke();
        }

        /// <summary>
        /// Non-null only between NavigateTo and NavigateFrom.
        /// </summary>
        private IRegionNavigationJournal navigationJournal;

        private string fiscalName;
        private bool isFilterExpanded;
        private bool isFilterEnabled;
        private bool isStatsExportEnabled;
        private bool isPlusSectionEnabled;

        private readonly ArticleCategoriesChart articleCategoriesChart;
        private readonly CustomersChart customersChart;
        private readonly HourlySalesChart hourlyChart;
        private readonly PaymentTypesChart paymentTypesChart;
        private readonly UsersChart usersChart;
        private readonly UsersDiscountChart usersDiscountChart;
        private readonly UserTicketsCountChart userTicketsCountChart;
        private readonly UserQuantitiesChart userQuantitiesChart;
        private readonly StocksChart stocksChart;
        /// <summary>
        /// The single ordered list that both ApplyStats and GetPrintOutput iterate; it is fixed in
        /// the constructor and never changes afterwards.
        /// </summary>
        private readonly IStatisticsViewModel[] statsViewModels;
        private readonly IStatsService statsService;
        private readonly IAuthManager authManager;
        private readonly IInteractionService interactionService;
        private readonly IFileInteractionService fileInteractionService;
        private readonly IMenuManager menuManager;
        private readonly IUserManager userManager;
        private readonly IFiscalManager fiscalManager;
        private readonly IDailySalesReportManager dsrManager;
        private readonly ILogger logger;
    }
}
