/*
 * A Prism module that registers shared services in the Unity container when it is initialized.
 */
using Unity;
using Unity.Lifetime;
using CyroRex.Portos.POS.Modules.BusinessLogicModule.Services;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Modularity;
using CyroRex.Portos.POS.Modules.SharedServicesModule.InputBinding;

namespace CyroRex.Portos.POS.Modules.SharedServicesModule
{
    public class SharedServicesModule : IModule
    {
        private readonly IUnityContainer container;

        public SharedServicesModule(IUnityContainer container)
        {
            this.container = container;
        }

        public void Initialize()
        {
            // Resolving here builds the manager at once, so it hooks the existing regions now;
            // registering that instance with a container-controlled lifetime makes every
            // IRegionNavigationAware request return it.
            var globalNavigationAwareManager = container.Resolve<GlobalRegionNavigationAwareManager>();
            container.RegisterInstance<IRegionNavigationAware>(globalNavigationAwareManager, new ContainerControlledLifetimeManager());

            // Also container-controlled, so all consumers share one manager and its areas.
            container.RegisterType<IInputBindingManager, InputBindingManager>(new ContainerControlledLifetimeManager());
        }
    }
}
