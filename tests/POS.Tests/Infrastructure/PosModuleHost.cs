using System.Collections.Generic;
using System.Linq;
using CyroRex.Portos.POS.Infrastructure.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Unity;

namespace POS.Tests.Infrastructure
{
    /// <summary>
    /// Sets a module up as the program does: one Unity container with the event aggregator and the
    /// logger factory, the module's settings from the section Modules:Name, then Initialize.
    /// </summary>
    internal sealed class PosModuleHost
    {
        public PosModuleHost()
        {
            Container.RegisterInstance<IEventAggregator>(EventAggregator);
            Container.RegisterInstance<ILoggerFactory>(NullLoggerFactory.Instance);
        }

        public IUnityContainer Container { get; } = new UnityContainer();

        public EventAggregator EventAggregator { get; } = new EventAggregator();

        public TModule Initialize<TModule>(params (string Key, string Value)[] settings) where TModule : PosModule
        {
            var module = Container.Resolve<TModule>();
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(settings.Select(s => new KeyValuePair<string, string>("Modules:" + module.Name + ":" + s.Key, s.Value)))
                .Build();

            module.Settings = new PosModuleSettings(configuration.GetSection("Modules:" + module.Name));
            module.Initialize();
            return module;
        }
    }
}
