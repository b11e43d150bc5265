/*
 * Bootstraps the Prism and Unity point-of-sale shell. base.Run calls the overrides here in Prism's
 * fixed order: logger and module catalog, then container setup, service locator, region behaviors
 * and shell creation, and finally module initialization. The container is filled with settings,
 * one shared API client and an auth manager whose user changes reconnect the client's notification
 * channel. The shell window's closing goes through two aggregator events, and a subscriber can
 * veto it. After modules initialize, an API client monitor is attached and ModulesInitializedEvent
 * is published; only then does Run resolve the application controller.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using CommonServiceLocator;
using Unity;
using Unity.Lifetime;
using Unity.ServiceLocation;
using Prism.Events;
using Prism.Logging;
using Prism.Modularity;
using Prism.Regions;
using Prism.Regions.Behaviors;
using Prism.Unity;

using CyroRex.Portos.POS.Common.Interactions;
using CyroRex.Portos.POS.Configuration;
using CyroRex.Portos.POS.Infrastructure;
using CyroRex.Portos.POS.Infrastructure.Controllers;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.BusinessLogicModule;
using CyroRex.Portos.POS.Modules.CustomerDisplayModule;
using CyroRex.Portos.POS.Modules.FiscalModule;
using CyroRex.Portos.POS.Modules.InteractionModule;
using CyroRex.Portos.POS.Modules.NotificationModule;
using CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule;
using CyroRex.Portos.POS.Modules.PosTerminalModule;
using CyroRex.Portos.POS.Modules.PresentationLogicModule;
using CyroRex.Portos.POS.Modules.SaleDeletionsModule;
using CyroRex.Portos.POS.Modules.ScaleModule;
using CyroRex.Portos.POS.Modules.SharedServicesModule;
using CyroRex.Portos.POS.Modules.StatisticsModule;
using CyroRex.Portos.POS.Modules.UIModule;
using CyroRex.Portos.POS.Modules.VoucherModule;
using CyroRex.Portos.POS.Resolvers;
using CyroRex.Portos.POS.Services;

namespace CyroRex.Portos.POS
{
    internal sealed partial class Bootstrapper : UnityBootstrapper
    {
        #region Private
        private readonly IConfiguration appConfiguration;
        private readonly ILoggerFactory loggerFactory;
        /// <summary>
        /// Supplies the modules directory that CreateModuleCatalog creates and hands to the
        /// catalog.
        /// </summary>
        private readonly PathResolver pathResolver;
        #endregion

        #region Ctor
        public Bootstrapper(IConfiguration appConfiguration, PathResolver pathResolver, ILoggerFactory loggerFactory)
        {
            // All three arguments are required; a null one throws ArgumentNullException before any
            // catalog is built.
            this.appConfiguration = appConfiguration ?? throw new ArgumentNullException(nameof(appConfiguration));
            this.pathResolver = pathResolver ?? throw new ArgumentNullException(nameof(pathResolver));
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));

            // The MEF catalog starts with only this assembly; ConfigureServiceLocator later wraps
            // it in the CompositionContainer used to resolve view models.
            var assemblyCatalog = new AssemblyCatalog(Assembly.GetExecutingAssembly());
            AggregateCatalog = new AggregateCatalog(assemblyCatalog);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// An AggregateCatalog can hold more catalogs than the initial one, and the view model
        /// resolver sees whatever it holds.
        /// </summary>
        public AggregateCatalog AggregateCatalog { get; }
        #endregion

        public override void Run(bool runWithDefaultConfiguration)
        {
            // base.Run completes the whole Prism start-up, including InitializeModules, so the
            // controller below is resolved only after modules have been initialized and their
            // registrations are in the container.
            base.Run(runWithDefaultConfiguration);

            // Initializes the application controller
            Container.Resolve<IApplicationController>();
        }

        #region Loggging
        protected override ILoggerFacade CreateLogger()
        {
            // Routes Prism's own logging into the injected logger factory under the Bootstrapper
            // category.
            return new LoggerFacade(loggerFactory.CreateLogger<Bootstrapper>());
        }
        #endregion

        #region Module Catalog
        protected override IModuleCatalog CreateModuleCatalog()
        {
            var modulePath = pathResolver.ModulesDirectoryPath;
            // CreateDirectory does nothing when the folder already exists, so ModulePath always
            // points at an existing folder, even on first start.
            Directory.CreateDirectory(modulePath);

            var moduleCatalog = new POSDirectoryModuleCatalog
            {
                ModulePath = modulePath
            };

            moduleCatalog.AddModule(nameof(InteractionModule), typeof(InteractionModule).AssemblyQualifiedName);
            moduleCatalog.AddModule(nameof(SharedServicesModule), typeof(SharedServicesModule).AssemblyQualifiedName);

            moduleCatalog.AddModule(nameof(NotificationModule), typeof(NotificationModule).AssemblyQualifiedName);

            // The third argument names modules that Prism must initialize first. For example,
            // UIModule needs PresentationLogicModule, which needs BusinessLogicModule, which needs
            // NotificationModule, so they start as Notification, BusinessLogic, PresentationLogic,
            // UI. A dependency name with no matching module, or a cycle, makes Prism's catalog
            // validation throw.
            moduleCatalog.AddModule(nameof(BusinessLogicModule),
                typeof(BusinessLogicModule).AssemblyQualifiedName,
                new[] { nameof(NotificationModule) });

            moduleCatalog.AddModule(nameof(PresentationLogicModule),
                typeof(PresentationLogicModule).AssemblyQualifiedName,
                new[] { nameof(BusinessLogicModule), nameof(InteractionModule), nameof(SharedServicesModule) });

            moduleCatalog.AddModule(nameof(UIModule),
                typeof(UIModule).AssemblyQualifiedName,
                new[] { nameof(PresentationLogicModule) });

            // Fiscal and statistics modules share PresentationLogicModule's dependencies but not
            // PresentationLogicModule itself, so their order relative to the UI chain is not
            // fixed.
            moduleCatalog.AddModule(nameof(FiscalModule),
                typeof(FiscalModule).AssemblyQualifiedName,
                new[] { nameof(BusinessLogicModule), nameof(InteractionModule), nameof(SharedServicesModule) });

            moduleCatalog.AddModule(nameof(StatisticsModule),
                typeof(StatisticsModule).AssemblyQualifiedName,
                new[] { nameof(BusinessLogicModule), nameof(InteractionModule), nameof(SharedServicesModule) });

            moduleCatalog.AddModule(nameof(CustomerDisplayModule),
                typeof(CustomerDisplayModule).AssemblyQualifiedName,
                new[] { nameof(BusinessLogicModule) });

            moduleCatalog.AddModule(nameof(OrderEndpointRedirectionModule),
                typeof(OrderEndpointRedirectionModule).AssemblyQualifiedName,
                new[] { nameof(BusinessLogicModule) });

            moduleCatalog.AddModule(nameof(PosTerminalModule),
                typeof(PosTerminalModule).AssemblyQualifiedName,
                new[] { nameof(BusinessLogicModule), nameof(InteractionModule) });

            moduleCatalog.AddModule(nameof(SaleDeletionsModule),
                typeof(SaleDeletionsModule).AssemblyQualifiedName,
                new[] { nameof(BusinessLogicModule) });

            moduleCatalog.AddModule(nameof(ScaleModule),
                typeof(ScaleModule).AssemblyQualifiedName,
                new[] { nameof(BusinessLogicModule) });

            moduleCatalog.AddModule(nameof(VoucherModule),
                typeof(VoucherModule).AssemblyQualifiedName,
                new[] { nameof(BusinessLogicModule) });

            return moduleCatalog;
        }

        protected override void ConfigureModuleCatalog()
        {
            // Only defers to the base; every module is added in CreateModuleCatalog.
            base.ConfigureModuleCatalog();
        }
        #endregion

        protected override void ConfigureContainer()
        {
            // These POS-specific types are registered before base.ConfigureContainer, whose own
            // RegisterTypeIfMissing calls then find them and skip Prism's defaults. The last
            // argument marks singletons, so the journal, content loader and navigation service get
            // a new instance on each resolve.
            RegisterTypeIfMissing(typeof(IRegionNavigationJournal), typeof(RegionNavigationJournalEx), false);
            RegisterTypeIfMissing(typeof(IRegionNavigationContentLoader), typeof(RegionAsyncNavigationContentLoader), false);
            RegisterTypeIfMissing(typeof(IRegionNavigationService), typeof(RegionAsyncNavigationService), false);

            RegisterTypeIfMissing(typeof(IModuleCatalog), typeof(POSDirectoryModuleCatalog), true);
            RegisterTypeIfMissing(typeof(IModuleInitializer), typeof(POSModuleInitializer), true);
            RegisterTypeIfMissing(typeof(IModuleManager), typeof(POSModuleManager), true);

            RegisterTypeIfMissing(typeof(IResourceNotificationClient), typeof(NoOpResourceNotificationClient), true);

            base.ConfigureContainer();

            // instances
            Container.RegisterInstance(loggerFactory);

            Container.RegisterInstance(this.appConfiguration);
            Container.RegisterType<IAppSettings, AppSettings>(new ContainerControlledLifetimeManager());

            // AppSettings is a container-controlled singleton resolved right away, so the client
            // below is built from the same settings instance that is injected elsewhere, such as
            // into Shell.
            var appSettings = Container.Resolve<IAppSettings>();

            // client options
            var culture = appSettings.Culture;

            // The one API client is built here, before any module loads. The server URL comes from
            // settings, notifications are on only when the "Notification" module settings are
            // active, and the default transport gets an empty logging handler.
            var clientOptions = new mPOS.ApiClient.PortosClientOptions();
            clientOptions.Api.ServerUrl = appSettings.ApiUrl;

            var notificationSettings = appSettings.GetSettingsForModuleAs("Notification", s => new NotificationModuleSettings(s));
            clientOptions.Notifications.Enabled = notificationSettings.IsActive;
            clientOptions.Notifications.Transport.Default.ConfigureLoggingHandler = builder => { };
            // The token provider runs on each request for a token, so it always returns the auth
            // manager's current AccessToken.
            clientOptions.Notifications.Transport.Default.AccessTokenProvider = GetNotificationsAccessToken;

            var client = new mPOS.ApiClient.PortosClient(clientOptions);

            var authManager = new AuthManager(client);
            // On every user change, the notification connection is closed if it is connected. For
            // an authenticated user with notifications enabled, it is reopened after the
            // disconnect task ends, whether that task succeeded or not. When no connection exists,
            // the task stays completed and the connect starts at once. For example, logging out
            // while connected only disconnects, and switching user disconnects and then connects.
            // Nothing awaits these tasks.
            authManager.UserChanged += (principal) =>
            {
                var task = Task.CompletedTask;

                if (client.Notifications.ConnectionState == Portos.Notifications.Client.ConnectionState.Connected)
                {
                    task = Task.Run(() => client.Notifications.DisconnectAsync(CancellationToken.None));
                }

                if (principal.Identity.IsAuthenticated && client.Notifications.Enabled)
                {
                    task.ContinueWith(previousTask =>
                        Task.Run(() => client.Notifications.ConnectAsync(CancellationToken.None)),
                        CancellationToken.None,
                        TaskContinuationOptions.None,
                        TaskScheduler.Default);
                }
            };

            client.SetLanguage(culture);

            // Registered as singletons, so modules resolving PortosClient or IAuthManager share
            // these instances; OnModulesInitialized uses the same client.
            Container.RegisterInstance(client, new ContainerControlledLifetimeManager());
            Container.RegisterInstance<IAuthManager>(authManager, new ContainerControlledLifetimeManager());

            var moduleManager = Container.Resolve<POSModuleManager>();
            // Each completed module load is passed to LoadModuleExports through this handler.
            moduleManager.LoadModuleCompleted += ModuleManager_LoadModuleCompleted;

            // View Models
            Container.RegisterType<IShellViewModel, ShellViewModel>(new ContainerControlledLifetimeManager());

            Container.RegisterType<IShell, Shell>(new ContainerControlledLifetimeManager());

            var menuManager = MenuManager.Instance;
            // The static MenuManager.Instance goes into the container, so an injected IMenuManager
            // and the static instance are the same object.
            Container.RegisterInstance<IMenuManager>(menuManager, new ContainerControlledLifetimeManager());
        }

        protected override void ConfigureServiceLocator()
        {
            // The base implementation is not called. The locator set here wraps the same Unity
            // container, and view models are resolved through both the MEF container and Unity.
            var viewModelResolver = new UnityViewModelResolver(new CompositionContainer(AggregateCatalog), Container);

            // ServiceLocator
            var serviceLocator = new UnityServiceLocator(Container);
            ServiceLocator.SetLocatorProvider(() => serviceLocator);

            ViewModelLocator.SetResolver(viewModelResolver);
        }

        protected override IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            var regionBehaviors = base.ConfigureDefaultRegionBehaviors();
            // AddIfMissing keeps any behavior already registered under this key.
            regionBehaviors.AddIfMissing("ActiveAwareRegionBehavior", typeof(RegionActiveAwareBehavior));

            return regionBehaviors;
        }

        protected override DependencyObject CreateShell()
        {
            // The cast needs IShell to stay mapped to Shell; any other implementation would throw
            // InvalidCastException here.
            return (Shell)Container.Resolve<IShell>();
        }

        protected override void InitializeShell()
        {
            base.InitializeShell();

            var mainRegion = Container.Resolve<IRegionManager>().Regions["MainRegion"];

            var shell = (Shell)Shell;

            // The window becomes the application's MainWindow and is shown before the close
            // handlers are attached.
            Application.Current.MainWindow = (Window)Shell;
            Application.Current.MainWindow.Show();

            // Declared before assignment so each lambda can refer to the other; the closed handler
            // removes both, leaving no handlers on the shell after it closes.
            EventHandler closedHandler = null;
            CancelEventHandler closingHandler = null;

            // Closing first publishes PreviewApplicationClosingEvent with a context that carries
            // Application.Current.Shutdown. If a subscriber sets Cancel, the window stays open and
            // ApplicationClosingEvent is not published.
            closingHandler = (sender, args) =>
            {
                var eventAggregator = Container.Resolve<IEventAggregator>();

                var ctx = new PreviewApplicationClosingContext(Application.Current.Shutdown);
                eventAggregator.GetEvent<PreviewApplicationClosingEvent>().Publish(ctx);

                if (!ctx.Cancel)
                {
                    eventAggregator.GetEvent<ApplicationClosingEvent>().Publish();
                }

                args.Cancel = ctx.Cancel;
            };

            closedHandler = (sender, e) =>
            {
                shell.Closing -= closingHandler;
                shell.Closed -= closedHandler;
            };

            shell.Closing += closingHandler;
            shell.Closed += closedHandler;
        }

        protected override void InitializeModules()
        {
            // The order matters: modules initialize first, then the API monitor is attached, then
            // ModulesInitializedEvent goes out, so its subscribers find the monitor already
            // intercepting client calls.
            base.InitializeModules();

            OnModulesInitialized();

            Container.Resolve<IEventAggregator>()
                .GetEvent<ModulesInitializedEvent>()
                .Publish();
        }

        private void OnModulesInitialized()
        {
            var eventAggregator = Container.Resolve<IEventAggregator>();

            var client = Container.Resolve<mPOS.ApiClient.PortosClient>();
            // The monitor is not stored; its constructor adds its interceptor delegates to the
            // shared client, and those delegates keep it reachable while the client holds them.
            var apiClientMonitor = new ApiClientMonitor(eventAggregator, client);
        }

        private Task<string> GetNotificationsAccessToken()
        {
            // IAuthManager is resolved on each call rather than captured, because this delegate is
            // set on the client options before the auth manager exists.
            return Task.FromResult(Container.Resolve<IAuthManager>().AccessToken);
        }

        private void ModuleManager_LoadModuleCompleted(object sender, LoadModuleCompletedEventArgs e)
        {
            LoadModuleExports(e.ModuleInfo);
        }
    }
}
