// Stand-in for Prism's UnityBootstrapper: builds the application in Prism's order (logger, module catalog, container and its defaults, service locator, region adapters and behaviors, shell, modules), each step a method the application can override.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommonServiceLocator;
using Prism.Events;
using Prism.Logging;
using Prism.Modularity;
using Prism.Regions;
using Unity;
using Unity.Lifetime;
using Unity.ServiceLocation;

namespace Prism.Unity
{
    public abstract class UnityBootstrapper
    {
        private bool useDefaultConfiguration = true;

        public IUnityContainer Container { get; protected set; }

        public DependencyObject Shell { get; protected set; }

        protected ILoggerFacade Logger { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        public void Run() => Run(true);

        /// <summary>
        /// Without the default configuration the container gets only the logger and the module
        /// catalog, and the application registers the rest.
        /// </summary>
        public virtual void Run(bool runWithDefaultConfiguration)
        {
            useDefaultConfiguration = runWithDefaultConfiguration;

            Logger = CreateLogger() ?? throw new InvalidOperationException("CreateLogger returned no logger.");
            ModuleCatalog = CreateModuleCatalog() ?? throw new InvalidOperationException("CreateModuleCatalog returned no catalog.");
            ConfigureModuleCatalog();

            // A null container is not caught here and fails in ConfigureContainer, unlike Prism,
            // which throws InvalidOperationException right after CreateContainer.
            Container = CreateContainer();
            ConfigureContainer();
            ConfigureServiceLocator();
            ConfigureRegionAdapterMappings();
            ConfigureDefaultRegionBehaviors();

            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell();
            }

            if (Container.IsRegistered<IModuleManager>())
                InitializeModules();
        }

        protected abstract ILoggerFacade CreateLogger();

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual IUnityContainer CreateContainer() => new UnityContainer();

        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance(Logger);
            Container.RegisterInstance(ModuleCatalog);

            if (!useDefaultConfiguration)
                return;

            RegisterTypeIfMissing(typeof(IServiceLocator), typeof(UnityServiceLocator), true);
            RegisterTypeIfMissing(typeof(IModuleInitializer), typeof(ModuleInitializer), true);
            RegisterTypeIfMissing(typeof(IModuleManager), typeof(ModuleManager), true);
            RegisterTypeIfMissing(typeof(RegionAdapterMappings), typeof(RegionAdapterMappings), true);
            RegisterTypeIfMissing(typeof(IRegionManager), typeof(RegionManager), true);
            RegisterTypeIfMissing(typeof(IEventAggregator), typeof(EventAggregator), true);
            RegisterTypeIfMissing(typeof(IRegionBehaviorFactory), typeof(RegionBehaviorFactory), true);
            // Unlike Prism, the region view registry, the navigation service and the journal entry
            // get no default mapping here.
            RegisterTypeIfMissing(typeof(IRegionNavigationJournal), typeof(RegionNavigationJournal), false);
            RegisterTypeIfMissing(typeof(IRegionNavigationContentLoader), typeof(RegionNavigationContentLoader), true);
        }

        protected virtual void ConfigureServiceLocator()
        {
            ServiceLocator.SetLocatorProvider(() => Container.Resolve<IServiceLocator>());
        }

        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = Container.Resolve<RegionAdapterMappings>();
            mappings.RegisterMapping(typeof(Selector), Container.Resolve<SelectorRegionAdapter>());
            mappings.RegisterMapping(typeof(ItemsControl), Container.Resolve<ItemsControlRegionAdapter>());
            mappings.RegisterMapping(typeof(ContentControl), Container.Resolve<ContentControlRegionAdapter>());
            return mappings;
        }

        /// <summary>
        /// This only resolves the factory and adds no behaviors to it, unlike Prism, which
        /// registers its default region behaviors here, such as the auto-populate and active-aware
        /// ones.
        /// </summary>
        protected virtual IRegionBehaviorFactory ConfigureDefaultRegionBehaviors() => Container.Resolve<IRegionBehaviorFactory>();

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }

        /// <summary>
        /// Registers the mapping unless the type is already registered. A singleton is kept per
        /// implementation, so resolving the implementation itself gives the same instance.
        /// </summary>
        protected void RegisterTypeIfMissing(Type fromType, Type toType, bool registerAsSingleton)
        {
            if (Container.IsRegistered(fromType))
            {
                Logger.Log($"Type {fromType.Name} was already registered.", Category.Debug, Priority.Low);
                return;
            }

            if (registerAsSingleton)
            {
                // Prism puts the singleton lifetime on the fromType mapping instead, so resolving
                // toType itself there gives a new instance.
                Container.RegisterType(toType, new ContainerControlledLifetimeManager());
                if (fromType != toType)
                    Container.RegisterType(fromType, toType);
            }
            else
            {
                Container.RegisterType(fromType, toType);
            }
        }
    }
}
