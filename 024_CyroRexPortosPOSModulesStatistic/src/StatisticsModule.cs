/*
 * Sets up the statistics module inside a Unity container when Prism initializes it. It reads the
 * module's settings, registers the service and the view, and then resolves the widget. The
 * settings are registered first, so anything resolved later in the sequence can receive them.
 */
using System;
using Unity;
using Unity.Lifetime;
using Prism.Modularity;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;
using CyroRex.Portos.POS.Modules.StatisticsModule.Services;

namespace CyroRex.Portos.POS.Modules.StatisticsModule
{
    public class StatisticsModule : IModule
    {
        private readonly IUnityContainer container;

        public StatisticsModule(IUnityContainer container)
        {
            // Fails at construction if no container is given, so the registration steps never run
            // against null.
            this.container = container ?? throw new ArgumentNullException("container");
        }

        public void Initialize()
        {
            RegisterConfig();
            RegisterServices();
            RegisterViews();
            RegisterModuleButtons();
        }

        private void RegisterConfig()
        {
            var config = new StatisticsModuleSettings(container.Resolve<IAppSettings>().GetSettingsForModule("Statistics"));
            container.RegisterInstance<IStatisticsModuleSettings>(config);
        }

        private void RegisterServices()
        {
            container.RegisterType<IStatsService, StatsService>();
        }

        private void RegisterViews()
        {
            // The view is registered under object with its type name as the key. The
            // container-controlled lifetime hands back one shared instance per container.
            container.RegisterType<object, Views.StatsView>(nameof(Views.StatsView), new ContainerControlledLifetimeManager());
        }

        private void RegisterModuleButtons()
        {
            // The widget is resolved only for what its construction does, and the returned
            // instance is discarded.
            container.Resolve<ViewModels.Widgets.StatsWidget>();
        }
    }
}
