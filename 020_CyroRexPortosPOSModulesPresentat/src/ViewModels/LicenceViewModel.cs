using Microsoft.Extensions.Logging;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Common;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Common.Extensions;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Threading;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// Represents the view model for a product licence widget displayed on the logon view.
    /// </summary>
    [ExportViewModel(nameof(LicenceViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class LicenceViewModel : ViewModelBase, IAsyncNavigationAware
    {
        /// <summary>
        /// Shared MEF part, so one instance and its subscriptions live for the whole application.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly ILicenceManager licenceManager;
        private readonly IAppSettings appSettings;
        /// <summary>
        /// Explicitly set licence; when null, the Licence getter falls back to the lazily loaded
        /// value.
        /// </summary>
        private ProductLicence licence;
        private string errorMessage;
        private readonly string licenceActivationUrl;
        /// <summary>
        /// Loads the licence once on demand; InvalidateValue lets it be loaded again after a
        /// change, expiry or failure.
        /// </summary>
        private readonly AsyncLazy<ProductLicence> lazyLicence;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceViewModel" /> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory instance.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="regionManager">The region manager.</param>
        /// <param name="licenceManager">The licence manager.</param>
        /// <param name="appSettings">The application settings provider.</param>
        public LicenceViewModel(ILoggerFactory loggerFactory, IEventAggregator eventAggregator, IRegionManager regionManager, ILicenceManager licenceManager, IAppSettings appSettings)
        {
            this.logger = loggerFactory.CreateLogger<LicenceViewModel>();

            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.licenceManager = licenceManager;
            this.appSettings = appSettings;
            // CancellationToken.None is used because the lazy load is shared and is not tied to
            // any one caller's lifetime.
            this.lazyLicence = new AsyncLazy<ProductLicence>(() => this.licenceManager.GetLicenceAsync(CancellationToken.None), this.HandleGetLicenceError);
            // A successful load is pushed into Licence so that change notification reaches the
            // dependent properties.
            this.lazyLicence.ValueCreated += this.OnLicenceLoaded;
            this.lazyLicence.ValueError += this.OnLicenceLoadingError;
            // ApiUrl is used as given, so it must not end with a slash or the renewal address gets
            // a double slash.
            this.licenceActivationUrl = appSettings.ApiUrl + "/#/licence";
            this.ActivationWidgetCommand = new DelegateCommand(this.OnActivationWidget);

            // The strong references keep these handlers alive, because the events do not hold this
            // instance otherwise. Handlers run on the UI thread because they set bound properties.
            this.eventAggregator.GetEvent<LicenceChangedEvent>().Subscribe(this.OnLicenceChanged, ThreadOption.UIThread, keepSubscriberReferenceAlive: true);
            this.eventAggregator.GetEvent<LicenceExpiredEvent>().Subscribe(this.OnLicenceExpired, ThreadOption.UIThread, keepSubscriberReferenceAlive: true);
            this.eventAggregator.GetEvent<DataSourceAvailabilityStatusChangedEvent>().Subscribe(this.OnDataSourceAvailabilityStatusChanged, ThreadOption.UIThread, keepSubscriberReferenceAlive: true);
        }

        /// <summary>
        /// Gets the activation widget command.
        /// </summary>
        /// <value>
        /// The activation widget command.
        /// </value>
        public DelegateCommand ActivationWidgetCommand { get; }

        /// <summary>
        /// Gets or sets the licence.
        /// </summary>
        /// <value>
        /// The licence.
        /// </value>
        public ProductLicence Licence
        {
            // Reading Licence while the field is null goes to the lazy value, so even a binding or
            // IsAboutToExpire can touch the loader.
            get { return this.licence ?? this.lazyLicence.Value; }
            set { this.SetValue(ref this.licence, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the remaining period (number of days) of the licence is less or equal to <see cref="IAppSettings.LicenceNotificationDaysTreshold"/>.
        /// </summary>
        /// <value>
        /// <c>true</c> if the remaining period is less or equal to <see cref="IAppSettings.LicenceNotificationDaysTreshold"/>; otherwise, <c>false</c>.
        /// </value>
        public bool IsAboutToExpire => this.Licence != null && this.Licence.RemainingDays <= this.appSettings.LicenceNotificationDaysTreshold;

        /// <summary>
        /// Gets the widget message.
        /// </summary>
        /// <value>
        /// The widget message.
        /// </value>
        public string WidgetMessage
        {
            get
            {
                // DaysToExpire is already shifted down by one. A licence with 1 remaining day
                // gives 0 and shows "today". A missing licence gives -1 and shows "expired".
                var days = this.DaysToExpire;
                var shortMessage = days switch
                {
                    -1 => "Licencia vypršala.",
                    0 => "Licencia vyprší dnes.",
                    _ => $"Licencia vyprší za {days} {PluralizeDays(days)}."
                };

                return shortMessage + " Kliknite sem pre obnovenie licencie.";
            }
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage
        {
            get { return this.errorMessage; }
            private set { this.SetValue(ref this.errorMessage, value); }
        }

        /// <summary>
        /// Gets the number of remaining days until the licence expiration.
        /// </summary>
        /// <value>
        /// The amount of remaining days, or -1 if the licence is not available.
        /// </value>
        public int DaysToExpire => (this.Licence?.RemainingDays ?? 0) - 1;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);
            // The three properties below are computed from Licence and have no setters, so their
            // change notifications are raised here.
            if (propertyName == nameof(Licence))
            {
                this.RaisePropertyChanged(nameof(this.IsAboutToExpire));
                this.RaisePropertyChanged(nameof(this.WidgetMessage));
                this.RaisePropertyChanged(nameof(this.DaysToExpire));
            }
        }

        /// <summary>
        /// Runs when the lazy load succeeds; the value arrives untyped and is cast to
        /// ProductLicence.
        /// </summary>
        private void OnLicenceLoaded(object sender, ValueCreatedEventArgs e)
        {
            this.Licence = (ProductLicence)e.Value;
        }

        private void OnLicenceLoadingError(object sender, ErrorEventArgs e)
        {
        }

        /// <summary>
        /// The lazy value is invalidated before the new licence is assigned, so a later lazy load
        /// cannot bring back the stale licence.
        /// </summary>
        private void OnLicenceChanged(ProductLicence e)
        {
            this.lazyLicence.InvalidateValue(); // reset the lazy licence loading process so that it can be loaded once again when requested
            this.Licence = e;
        }

        /// <summary>
        /// After expiry the cached licence is cleared and the main region is sent back to the login
        /// view.
        /// </summary>
        private void OnLicenceExpired()
        {
            this.lazyLicence.InvalidateValue();
            this.Licence = null;
            this.regionManager.Regions["MainRegion"].RequestNavigate("LoginView");
        }

        /// <summary>
        /// Retries the load only when the last attempt failed and the data source has come back
        /// online, not on every status change.
        /// </summary>
        private void OnDataSourceAvailabilityStatusChanged(DataSourceAvailabilityStatusChangedEventArgs args)
        {
            if (this.lazyLicence.HasError && args.Status == DataSourceAvailabilityStatus.Online)
            {
                this.EnsureLicence();
            }
        }

        /// <summary>
        /// The returned task is discarded, so the command returns at once and faults are not
        /// observed here.
        /// </summary>
        private void OnActivationWidget() => this.OnActivationWidgetAsync(CancellationToken.None);

        private async Task OnActivationWidgetAsync(CancellationToken cancellationToken)
        {
            // Always fetches a fresh licence on click rather than trusting the cached one, so a
            // renewal done elsewhere is reflected.
            var licence = await Task.Run(() => this.licenceManager.GetLicenceAsync(cancellationToken)).ConfigureAwait(false);
            this.Licence = licence;
            // The renewal page opens only when the licence is within the notification threshold of
            // expiring.
            if (this.IsAboutToExpire)
            {
                await Task.Run(() => this.OpenBackofficeActivationScreenAsync(cancellationToken)).ConfigureAwait(false);
            }
        }

        private async Task OpenBackofficeActivationScreenAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Process.Start with a URL opens it in the default browser. It runs off the
                // calling thread so a slow shell start does not block.
                _ = await Task.Run(() => Process.Start(this.licenceActivationUrl), cancellationToken).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                // Start failures are reported to the user as a toast for 6000 ms instead of being
                // thrown.
                string message = ex.Message ?? "Otvorenie aplikácie BackOffice vo webovom prehliadači zlyhalo.";
                await this.Interactivity.ToastAsync(message, 6000).ConfigureAwait(false);
            }
        }

        #region IAsyncNavigationAware implementation

        /// <summary>
        /// Error callback of the lazy loader. It keeps the message for display and logs the
        /// exception.
        /// </summary>
        private bool HandleGetLicenceError(Exception ex)
        {
            this.ErrorMessage = ex.Message;

            this.logger.LogError(ex, "Licence could not be loaded.");
            return true;
        }

        private static string PluralizeDays(int days) => days.Pluralize("deň", "dni", "dní");

        /// <summary>
        /// Determines whether this instance [can navigate] the specified navigation context.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>Always <c>true</c>.</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        /// <summary>
        /// Called when [navigated to] the specified view model.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <param name="continuationCallback">The navigation continuation callback.</param>
        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            // Navigation continues at once; the licence arrives later through OnLicenceLoaded.
            this.EnsureLicence();
            continuationCallback();
        }

        private void EnsureLicence()
        {
            // Loads when no licence is held yet or the lazy value was never created or was
            // invalidated. The load is not awaited.
            if (this.Licence == null || !this.lazyLicence.IsValueCreated)
                this.lazyLicence.CreateValueAsync();
        }

        /// <summary>
        /// Called when navigated away from the specified view model.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <param name="continuationCallback">The navigation continuation callback.</param>
        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            continuationCallback();
        }
        #endregion
    }
}
