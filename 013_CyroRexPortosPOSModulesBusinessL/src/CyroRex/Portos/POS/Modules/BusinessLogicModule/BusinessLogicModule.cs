/*
 * Registers this module's services in the shared Unity container when the module loader calls
 * Initialize. It first attaches a response interceptor to the PortosClient so failed requests pass
 * through it. It then registers a licence manager and one singleton data store per resource, each
 * built by a factory lambda with its own NotificationDataStoreOptions and dependencies resolved
 * from the container. Last, it registers the ticket factory. Store registrations are lazy: no
 * store is built until it is first resolved, and then the same instance is returned each time.
 */
using Unity;
using Unity.Lifetime;
using CyroRex.mPOS.ApiClient;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.BusinessLogicModule.Factories;
using CyroRex.Portos.POS.Modules.BusinessLogicModule.Interceptors;
using CyroRex.Portos.POS.Modules.BusinessLogicModule.Services;
using Prism.Modularity;
using System;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule
{
    public class BusinessLogicModule : IModule
    {
        /// <summary>
        /// Container that every registration below is added to; only RegisterInterceptors resolves
        /// from it directly.
        /// </summary>
        private readonly IUnityContainer container;

        public BusinessLogicModule(IUnityContainer container)
        {
            // Rejects null up front, so Initialize can use the field without checks.
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>
        /// The interceptor step resolves services right away, while the other two only add
        /// registrations and build nothing yet.
        /// </summary>
        public void Initialize()
        {
            RegisterInterceptors();
            RegisterDataStores();
            RegisterFactories();
        }

        /// <summary>
        /// Resolves at call time, so PortosClient and FailedRequestsLoggingInteceptor must already
        /// be resolvable when Initialize runs.
        /// </summary>
        private void RegisterInterceptors()
        {
            var portosClient = container.Resolve<PortosClient>();
            var interceptor = container.Resolve<FailedRequestsLoggingInteceptor>();
            // The handler is added to this resolved client instance only; other code sees it only
            // if the container returns that same PortosClient instance to them.
            portosClient.Api.ResponseInterceptors.Add(interceptor.ResponseHandler);
        }

        private void RegisterDataStores()
        {
            // Registered by type, so Unity builds LicenceManager through constructor injection and
            // keeps one instance for the container's lifetime.
            container.RegisterType<ILicenceManager, LicenceManager>(new ContainerControlledLifetimeManager());

            // Each store gets a fresh options object whose ResourceName is set here
            // ("articleCategories"). The other dependencies come from the container c passed in at
            // resolve time.
            RegisterDataStoreType<IArticleCategoryManager, ArticleCategoryManager>(c =>
                new ArticleCategoryManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "articleCategories"
                    },
                    c.Resolve<PortosClient>(),
                c.Resolve<IAuthManager>(),
                c.Resolve<IResourceNotificationClient>(),
                c.Resolve<Prism.Events.IEventAggregator>(),
                c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same pattern as above with "currencies".
            RegisterDataStoreType<ICurrencyManager, CurrencyManager>(c =>
                new CurrencyManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "currencies"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same pattern with "customers".
            RegisterDataStoreType<ICustomerManager, CustomerManager>(c =>
                new CustomerManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "customers"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Argument order here puts IResourceNotificationClient before IAuthManager, unlike
            // several neighbours. Keep each lambda matched to its own constructor's parameter
            // order when editing.
            RegisterDataStoreType<IDailySalesReportManager, DailySalesReportManager>(c =>
                new DailySalesReportManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "dailySalesReports"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same pattern with "devices".
            RegisterDataStoreType<IDeviceManager, DeviceManager>(c =>
                new DeviceManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "devices"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Depends on IDailySalesReportManager as well, resolved when FiscalManager is first
            // built rather than at registration. Because that store is a singleton, FiscalManager
            // shares the instance other consumers get. Registration order therefore does not
            // matter, but resolving FiscalManager needs the daily-sales registration to exist.
            RegisterDataStoreType<IFiscalManager, FiscalManager>(c =>
                new FiscalManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "fiscals"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<IDailySalesReportManager>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Notification client comes before auth manager here, as in the daily sales report
            // registration.
            RegisterDataStoreType<IOrderEndpointManager, OrderEndpointManager>(c =>
                new OrderEndpointManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "orderEndpoints"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same argument order as the order-endpoint registration above, with "orders".
            RegisterDataStoreType<IOrderManager, OrderManager>(c =>
                new OrderManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "orders"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same pattern with "paymentTypes".
            RegisterDataStoreType<IPaymentTypeManager, PaymentTypeManager>(c =>
                new PaymentTypeManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "paymentTypes"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Here the event aggregator precedes the notification client, an order also used by
            // the role, stock and ticket stores.
            RegisterDataStoreType<IPluManager, PluManager>(c =>
                new PluManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "plus"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same order as the PLU registration, with "roles".
            RegisterDataStoreType<IRoleManager, RoleManager>(c =>
                new RoleManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "roles"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same order as the PLU registration, with "stocks".
            RegisterDataStoreType<IStockManager, StockManager>(c =>
                new StockManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "stocks"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same order as the PLU registration, with "tickets".
            RegisterDataStoreType<ITicketManager, TicketManager>(c =>
                new TicketManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "tickets"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // This constructor takes IAuthManager before PortosClient, the reverse of every other
            // store here.
            RegisterDataStoreType<IUserManager, UserManager>(c =>
                new UserManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "users"
                    },
                    c.Resolve<IAuthManager>(),
                    c.Resolve<PortosClient>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same pattern with "vats".
            RegisterDataStoreType<IVatManager, VatManager>(c =>
                new VatManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "vats"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                    c.Resolve<IResourceNotificationClient>(),
                    c.Resolve<Prism.Events.IEventAggregator>(),
                    c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));

            // Same pattern with "zones".
            RegisterDataStoreType<IZoneManager, ZoneManager>(c =>
                new ZoneManager(
                    new NotificationDataStoreOptions()
                    {
                        ResourceName = "zones"
                    },
                    c.Resolve<PortosClient>(),
                    c.Resolve<IAuthManager>(),
                c.Resolve<IResourceNotificationClient>(),
                c.Resolve<Prism.Events.IEventAggregator>(),
                c.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>()));
        }

        /// <summary>
        /// Convenience overload that makes every data store a container-wide singleton. The
        /// constraint TTo : TFrom guarantees the factory's product can be handed out as the
        /// registered interface.
        /// </summary>
        private void RegisterDataStoreType<TFrom, TTo>(Func<IUnityContainer, TTo> factory)
            where TTo : TFrom
        {
            // A new ContainerControlledLifetimeManager is created per call because a lifetime
            // manager holds the single cached instance for one registration.
            RegisterDataStoreType<TFrom, TTo>(new ContainerControlledLifetimeManager(), factory);
        }

        /// <summary>
        /// Takes the lifetime manager explicitly. It only accepts
        /// ContainerControlledLifetimeManager, so every store registered this way is cached for the
        /// container's lifetime.
        /// </summary>
        private void RegisterDataStoreType<TFrom, TTo>(
            ContainerControlledLifetimeManager lifeTimeManager, Func<IUnityContainer, TTo> factory)
            where TTo : TFrom
        {
            // The wrapping lambda adapts the typed factory to the delegate RegisterFactory
            // expects. Its parameter shadows the field and is the container performing the
            // resolve, so dependencies are resolved from that container. The factory runs once, on
            // first resolve of TFrom; later resolves return the cached instance.
            container.RegisterFactory<TFrom>(container => factory(container), lifeTimeManager);
        }

        /// <summary>
        /// Called last in Initialize, but like the store registrations it only registers and builds
        /// nothing until resolved.
        /// </summary>
        private void RegisterFactories()
        {
            // One TicketFactory instance is built by constructor injection on first resolve and
            // shared by all consumers of ITicketFactory.
            container.RegisterType<ITicketFactory, TicketFactory>(new ContainerControlledLifetimeManager());
        }
    }
}
