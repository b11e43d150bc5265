/*
 * Backs a PLU picker: it lazily loads active PLUs and article categories into backing collections
 * exposed through filtered and sorted views, narrows the PLU view by category and by a debounced
 * search text, and publishes a PluSelectedEvent when an item is picked. Search text passes through
 * a fixed chain of query preprocessors that can rewrite the query, toggle name or code matching
 * and extract a quantity, which is held until the next selection. Device settings of the signed-in
 * user decide quantity visibility, code preference, stock filter and sort order. Resource-change
 * events keep the loaded list in step with later additions, updates and removals.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Timers;
	using System.Windows.Data;
	using Microsoft.Extensions.Logging;
	using CyroRex.Collections;
	using CyroRex.Collections.Extensions;
	using CyroRex.Collections.ObjectModel;
	using CyroRex.mPOS.Core.Events;
	using CyroRex.mPOS.Core.Models;
	using CyroRex.mPOS.Core.Models.Queries;
	using CyroRex.NData.Extensions;
	using CyroRex.Portos.POS.Common;
	using CyroRex.Portos.POS.Common.Composition;
	using CyroRex.Portos.POS.Common.Helpers;
	using CyroRex.Portos.POS.Common.Models;
	using CyroRex.Portos.POS.Infrastructure;
	using CyroRex.Portos.POS.Infrastructure.Events;
	using CyroRex.Portos.POS.Infrastructure.Extensions;
	using CyroRex.Portos.POS.Infrastructure.Services;
	using CyroRex.Portos.POS.Infrastructure.ViewModels;
	using CyroRex.Portos.POS.Modules.PresentationLogicModule.Comparers;
	using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services.PluQueryProcessing;
	using CyroRex.Portos.POS.Resources.Messages;
	using CyroRex.Threading.Tasks.Extensions;
	using Prism.Commands;
	using Prism.Events;
	using Timer = System.Timers.Timer;

	/// <summary>
	/// The shared creation policy makes the composition container hand out one instance, so its
	/// lists and filter state are shared by every view bound to it.
	/// </summary>
	[ExportViewModel("PluListViewModel")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal class PluListViewModel : ViewModelBase, IDisposable {

		/// <summary>
		/// Debounce delay, in milliseconds, between the last search-text change and the filter
		/// refresh.
		/// </summary>
		private const double FilterTimerInterval = 500;

		/// <summary>
		/// Set once a search-pattern filter has actually been applied, so ResetSearchFilter
		/// refreshes the view only when there is something to undo.
		/// </summary>
		private bool isPluListFilteredBySearchPattern;
		private ArticleCategory selectedArticleCategory;

		/// <summary>
		/// Each pair holds a backing collection that loads and updates go into, and a view over it
		/// that applies the filter and, for PLUs, the sort comparer.
		/// </summary>
		private readonly AsyncObservableCollection<ArticleCategory> articleCategoriesInternal;
		private readonly ListCollectionView<ArticleCategory> articleCategories;
		private readonly AsyncObservableCollection<Plu> plusInternal;
		private readonly ListCollectionView<Plu> plus;

		private decimal? selectedPluQuantity;

		private string searchPattern;
		private bool visibleQuantities;
		private bool areCodesPreferred;
		private readonly Timer filterTimer;

		private readonly PluQueryViewModel pluFilter;
		private readonly IPluQueryPreprocessor[] preprocessors;

		private readonly IEventAggregator eventAggregator;
		private readonly IInteractionService interactionService;
		private readonly IAuthManager authManager;
		private readonly IArticleCategoryManager articleCategoryManager;
		private readonly IPluManager pluManager;
		private readonly ILogger logger;

		/// <summary>
		/// Guards only the check in EnsureData of whether a load is needed.
		/// </summary>
		private readonly object ensureDataLock = new object();

		public PluListViewModel(ILoggerFactory loggerFactory, IEventAggregator eventAggregator, IInteractionService interactionService, IAuthManager authManager, IPluManager pluManager, IArticleCategoryManager articleCategoryManager) {
			this.logger = loggerFactory.CreateLogger<PluListViewModel>();
			this.eventAggregator = eventAggregator;
			this.interactionService = interactionService;
			this.authManager = authManager;
			this.articleCategoryManager = articleCategoryManager;
			this.pluManager = pluManager;

			LoadPlusTask = new NotificationTask { ErrorMessage = GeneralMessages.GetPlusFailed };

			pluFilter = new PluQueryViewModel();

			// Preprocessors run in this order and any of them can end the chain early, so
			// reordering changes how a search text is interpreted.
			this.preprocessors = new IPluQueryPreprocessor[]
			{
				CalcModeQueryPreprocessor.Instance,
				ScaleCodeQueryPreprocessor.Instance,
				SearchModeQueryPreprocessor.Instance,
			};

			SelectPluCommand = new DelegateCommand<Plu>(SelectPlu);
			SelectFirstPluCommand = new DelegateCommand(SelectFirstPlu, CanSelectFirstPlu);

			// AutoReset off makes each Start fire once. Because the timer restarts on every text
			// change, only a 500 ms pause triggers filtering: typing "12" and then "123" within
			// 500 ms yields a single refresh.
			filterTimer = new Timer {
				Interval = FilterTimerInterval,
				AutoReset = false
			};
			filterTimer.Elapsed += OnTimeoutElapsed;

			plusInternal = new AsyncObservableCollection<Plu>();
			plus = new ListCollectionView<Plu>(plusInternal) { Filter = Filter };

			articleCategoriesInternal = new AsyncObservableCollection<ArticleCategory>();
			articleCategories = new ListCollectionView<ArticleCategory>(articleCategoriesInternal) { Filter = FilterArticleCategory };

			// The commands must exist before UpdateUserRights runs, because it raises their
			// CanExecuteChanged.
			this.authManager.UserChanged += authManager_UserChanged;
			UpdateUserRights(authManager.User);

			// Notifications are delivered on the UI thread, and the true argument makes the event
			// keep a strong reference to this view model.
			this.eventAggregator.GetEvent<ResourceChangedNotificationEvent<Plu>>().Subscribe(OnPluResourceNotification, ThreadOption.UIThread, true);
		}

		public DelegateCommand<Plu> SelectPluCommand { get; private set; }
		public DelegateCommand<Plu> SelectSingleQuantityPluCommand { get; private set; }
		public DelegateCommand SelectFirstPluCommand { get; private set; }

		/// <summary>
		/// Reading either view starts the first data load. EnsureData is not awaited here, so the
		/// view can be empty until loading finishes.
		/// </summary>
		public ICollectionView ArticleCategories {
			get {
				EnsureData();
				return articleCategories;
			}
		}

		public ICollectionView Plus {
			get {
				EnsureData();
				return plus;
			}
		}

		public NotificationTask LoadPlusTask { get; }

		public ArticleCategory SelectedArticleCategory {
			get => selectedArticleCategory;
			set => SetValue(ref selectedArticleCategory, value);
		}

		public bool HasSelectedArticleCategory => SelectedArticleCategory != null;

		private decimal? SelectedPluQuantity {
			get => selectedPluQuantity;
			set => SetValue(ref selectedPluQuantity, value);
		}

		public string SearchPattern {
			get => searchPattern;
			set => SetValue(ref searchPattern, value);
		}

		public bool AreVisibleQuantities {
			get => visibleQuantities;
			set => SetValue(ref visibleQuantities, value);
		}

		public bool AreCodesPreferred {
			get => areCodesPreferred;
			set => SetValue(ref areCodesPreferred, value);
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why ApplyFilter
		/// marshals the view refresh onto the UI thread.
		/// </summary>
		private void OnTimeoutElapsed(object sender, ElapsedEventArgs e) {
			isPluListFilteredBySearchPattern = true;
			ApplyFilter();
		}

		protected override void OnPropertyChanged(object sender, string propertyName) {
			base.OnPropertyChanged(sender, propertyName);

			// A new search text restarts the debounce timer and re-evaluates both commands, while
			// a category change re-filters at once.
			switch (propertyName) {
				case nameof(SearchPattern):
					filterTimer.Stop();
					filterTimer.Start();
					SelectPluCommand.RaiseCanExecuteChanged();
					SelectFirstPluCommand.RaiseCanExecuteChanged();
					break;
				case nameof(SelectedArticleCategory): {
					OnSelectedArticleCategoryChanged();
					RaisePropertyChanged(nameof(HasSelectedArticleCategory));
				}
				break;
			}
		}

		private void OnSelectedArticleCategoryChanged() {
			string label = SelectedArticleCategory?.Label;
			pluFilter.ArticleCategoryLabel = label;
			ApplyFilter();
		}

		private void authManager_UserChanged(Principal user) {
			DispatcherHelper.InvokeOnUI(Invoke);

			void Invoke() {
				UpdateUserRights(user);
			}
		}

		/// <summary>
		/// Added and Updated reload the whole active PLU list with a three-second cancellation and
		/// merge it on the captured UI context. Removed deletes only the named ids locally, and
		/// other actions are ignored.
		/// </summary>
		private void OnPluResourceNotification(ResourceChangedNotification<Plu> notification) {
			var cts = new CancellationTokenSource(3000);
			var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
			var resourceIds = notification.ResourceInfo.Select(i => i.Id);

			switch(notification.ResourceAction) {
				case ResourceChangeAction.Added:
				case ResourceChangeAction.Updated:
					Task.Run(() => GetPlus(cts.Token))
						.OnSuccess(plus =>  UpdateOrAddPlus(plus), scheduler);
					break;
				case ResourceChangeAction.Removed:
					resourceIds.ForEach(id => RemovePlu(id));
					break;
			}
		}

		/// <summary>
		/// Preprocessing runs on the calling thread, which may be the timer thread; only the
		/// refresh is dispatched to the UI.
		/// </summary>
		private void ApplyFilter() {
			RunQueryPreprocessors();
			DispatcherHelper.InvokeOnUI(Invoke);

			void Invoke() {
				plus.Refresh();
			}
		}

		private bool Filter(object item) {
			return pluFilter.Filter(item as Plu);
		}

		/// <summary>
		/// Each preprocessor reads and updates a shared context built from the raw text. The
		/// results then replace the filter's query, the name and code skip flags (where null counts
		/// as false) and the pending quantity.
		/// </summary>
		private void RunQueryPreprocessors() {
			var context = new PluQueryPreprocessingContext(SearchPattern);

			foreach (var preprocessor in preprocessors) {
				if (preprocessor.Process(context) == PluQueryPreprocessingResult.StopPreprocessing) {
					break;
				}
			}

			pluFilter.SearchPattern = context.SearchQuery;
			pluFilter.SkipSearchingByName = context.SkipSearchingByName ?? false;
			// When codes are preferred, searching by code is never skipped, whatever the
			// preprocessors decide.
			pluFilter.SkipSearchingByCode = (context.SkipSearchingByCode ?? false) && !AreCodesPreferred;
			SelectedPluQuantity = context.Quantity;
		}

		/// <summary>
		/// Data loads only when no load is running and the last one did not succeed, so a failed
		/// load is retried on the next read of Plus or ArticleCategories.
		/// </summary>
		private async Task EnsureData() {
			lock (ensureDataLock) {
				if (!(LoadPlusTask.IsNotRunning && !LoadPlusTask.IsCompletedSucessfully)) {
					return;
				}
			}

			var cancellationToken = CancellationToken.None;

			// LoadPlusTask points at this pending task before loading starts, so later callers see
			// it running and return early, and bindings on LoadPlusTask can follow its progress.
			var tcs = new TaskCompletionSource<object>();
			LoadPlusTask.Task = tcs.Task;

			try {
				var plusTask = Task.Run(() => GetPlus(cancellationToken), cancellationToken);
				var articleCategoriesTask = Task.Run(() => GetArticleCategories(cancellationToken), cancellationToken);

				// Both fetches run in parallel, and resuming on the captured context lets AddRange
				// run on the UI thread.
				await Task.WhenAll(plusTask, articleCategoriesTask).ConfigureAwait(true);

				plusInternal.AddRange(plusTask.Result);
				articleCategoriesInternal.AddRange(articleCategoriesTask.Result);

				tcs.SetResult(null);
			} catch (Exception ex) {
				logger.LogError(ex, "Loading data failed.");
				tcs.SetException(ex);
			}
		}

		private async Task<IReadOnlyCollection<ArticleCategory>> GetArticleCategories(CancellationToken cancellationToken) {
			var res = await articleCategoryManager.GetAllAsync(cancellationToken).ConfigureAwait(false);
			// The leading item has no Label, so FilterArticleCategory always keeps it, and
			// choosing it sets the filter's category label to null. The remaining categories are
			// sorted by Description.
			var nullItem = new ArticleCategory { Description = "Všetko" };
			var newRes = new List<ArticleCategory> { nullItem };

			newRes.AddRange(res.OrderBy(i => i.Description));

			return newRes;
		}

		private bool FilterArticleCategory(object obj) {
			return FilterArticleCategory(obj as ArticleCategory);
		}

		private bool FilterArticleCategory(ArticleCategory articleCategory) {
			if (articleCategory is null) {
				return false;
			}
			var label = articleCategory.Label;

			// Categories without a label always pass. Others are shown only when at least one
			// loaded PLU carries their label, so a category with no active PLUs is hidden.
			return label is null || plusInternal.Any(i => i.ArticleCategoryLabel == label);
		}

		/// <summary>
		/// Only active PLUs are fetched, limited to the default stock when UpdateUserRights has set
		/// one; StockName is read at the time of the call.
		/// </summary>
		private async Task<IReadOnlyList<Plu>> GetPlus(CancellationToken cancellationToken) {
			var criteria = new PluQuery();
			criteria.Filter.IsActive.Equal(true);

			if (!String.IsNullOrWhiteSpace(pluFilter.StockName)) {
				criteria.Filter.StockName.Equal(pluFilter.StockName);
			}

			var res = await pluManager.GetAllAsync(criteria, cancellationToken).ConfigureAwait(false);
			return res.Items;
		}

		private async Task UpdateOrAddPlu(string pluId, CancellationToken cancellationToken) {
			var plu = await Task.Run(() => pluManager.GetAsync(pluId, cancellationToken)).ConfigureAwait(true);
			UpdateOrAddPlu(plu);
		}

		private void UpdateOrAddPlus(IEnumerable<Plu> plus) {
			if (plus is null) {
				throw new ArgumentNullException(nameof(plus));
			}

			foreach (var plu in plus) {
				UpdateOrAddPlu(plu);
			}
		}

		/// <summary>
		/// Replacing in place keeps the item's position in the backing list, and an unknown Id is
		/// appended.
		/// </summary>
		private void UpdateOrAddPlu(Plu plu) {
			if (plu is null) {
				throw new ArgumentNullException(nameof(plu));
			}
			var res = plusInternal.FirstOrDefault(i => i.Id == plu.Id);

			if (res != null) {
				var index = plusInternal.IndexOf(res);

				if (index != -1) {
					plusInternal[index] = plu;
					return;
				}
			}

			plusInternal.Add(plu);
		}

		private bool RemovePlu(string id) {
			// At most one item per Id is expected, since SingleOrDefault throws if there are
			// several. Returns false when the id isn't loaded.
			var res = plusInternal.SingleOrDefault(m => m.Id == id);
			return res != null && plusInternal.Remove(res);
		}

		private void UpdateUserRights(Principal principal) {
			SelectPluCommand.RaiseCanExecuteChanged();
			SelectFirstPluCommand.RaiseCanExecuteChanged();

			// Settings are applied only for an authenticated user; otherwise the previous values
			// stay.
			if (authManager.User.Identity.IsAuthenticated) {
				var settings = principal.Identity.GetDevice().Settings;

				AreVisibleQuantities = settings.VisibleQuantities;
				AreCodesPreferred = settings.PreferCodes;

				pluFilter.StockName = settings.DefaultStockName;

				// Only the exact value "Name" sorts by name; any other value, null included, sorts
				// by code.
				var comparer = settings.SortPlusBy == "Name" ? 
					(PluComparer) new PluNameComparer() : new PluCodeComparer();

				plus.SetComparer(comparer);
			}
		}

		private void SelectPlu(Plu plu) {
			if (plu != null) {
				OnPluSelected(plu);
			}
		}

		private void SelectFirstPlu() {
			// Enabled is read before stopping the timer, because it tells whether a debounced
			// filter was still pending.
			bool isFilterEnabled = filterTimer.Enabled;
			filterTimer.Stop();

			Plu plu;

			// With pending text, the preprocessors are run and the view is refreshed, so the
			// view's first item reflects the typed text.
			if (!string.IsNullOrEmpty(SearchPattern) && isFilterEnabled) {
				RunQueryPreprocessors();
				isPluListFilteredBySearchPattern = true;
				plus.Refresh();
				plu = (Plu)plus.FirstOrDefault();
			} else {
				plu = GetFirstPluOrDefault();
			}

			if (plu != null) {
				OnPluSelected(plu);
			}
		}

		/// <summary>
		/// Returns null when the view is empty or when its first item does not pass the filter.
		/// </summary>
		private Plu GetFirstPluOrDefault() {
			plus.MoveCurrentToFirst();

			var plu = (Plu)plus.CurrentItem;
			if (!plus.PassesFilter(plu)) {
				return null;
			}
			return plu;
		}

		/// <summary>
		/// Reading Plus also starts loading data if no load has succeeded yet.
		/// </summary>
		private bool CanSelectFirstPlu() {
			return !Plus.IsEmpty;
		}

		/// <summary>
		/// An explicit quantity wins over the one taken from the search text. The pending quantity
		/// is cleared here so that it applies to one selection only.
		/// </summary>
		private void OnPluSelected(Plu plu, decimal? quantity = null) {
			if (plu is null) {
				throw new ArgumentNullException(nameof(plu));
			}

			var pluQuantity = quantity ?? SelectedPluQuantity;
			var pluSelectedEventArgs = new PluSelectedEventArgs(plu?.DeepClone(), pluQuantity);
			SelectedPluQuantity = null;

			// The search is cleared before the event is published.
			ResetSearchFilter();
			RaisePluSelected(pluSelectedEventArgs);
		}

		private void ResetSearchFilter() {
			filterTimer.Stop();

			if (!string.IsNullOrEmpty(SearchPattern)) {
				// Setting SearchPattern restarts the timer through OnPropertyChanged, so the timer
				// is stopped again to avoid a stray refresh.
				SearchPattern = string.Empty;
				filterTimer.Stop();

				if (isPluListFilteredBySearchPattern) {
					ApplyFilter();
					isPluListFilteredBySearchPattern = false;
				}
			}
		}

		private void RaisePluSelected(PluSelectedEventArgs eventArgs) {
			eventAggregator.GetEvent<PluSelectedEvent>().Publish(eventArgs);
		}

		public void Dispose() {
			filterTimer?.Dispose();
		}
	}
}
