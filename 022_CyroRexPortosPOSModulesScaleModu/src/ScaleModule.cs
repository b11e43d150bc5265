/*
 * Prism module that, when active in settings, picks a scale factory by the configured scale type,
 * builds and starts one scale device, and disposes it when the application closes or the module is
 * disposed. The three factories are tried in array order, and the first whose CanCreate accepts
 * the settings wins. An unsupported type throws before any device exists, while errors thrown
 * during creation are wrapped in InvalidOperationException.
 */
using Unity;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;
using CyroRex.Portos.POS.Modules.ScaleModule.Services.Apollo;
using CyroRex.Portos.POS.Modules.ScaleModule.Services.Nixdorf;
using CyroRex.Portos.POS.Modules.ScaleModule.Services.UniproxChecksum;
using Prism.Events;
using Prism.Modularity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.ScaleModule
{
    [Module(ModuleName = "Scale")]
    [ModuleDependency("BusinessLogicModule")]
    public sealed class ScaleModule : PosModule, IDisposable
    {
        /// <summary>
        /// Stays null when the module is inactive or fails before creation, which is why both
        /// disposal paths use the null-conditional call.
        /// </summary>
        private IScaleDevice scaleDevice;
        private readonly IReadOnlyCollection<IScaleDeviceFactory> factories;
        private readonly IEventAggregator eventAggregator;

        public ScaleModule(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            this.factories = new IScaleDeviceFactory[]
            {
                new ApolloScaleDeviceFactory(unityContainer),
                new NixdorfScaleDeviceFactory(unityContainer),
                new UniproxChecksumScaleDeviceFactory(unityContainer)
            };
        }

        public override void Initialize()
        {
            ScaleModuleSettings settings = this.GetSettingsAs(s => new ScaleModuleSettings(s));

            // An inactive module creates no device and subscribes to nothing.
            if (!settings.IsActive)
                return;

            IScaleDeviceFactory factory = this.GetScaleFactoryOrDefault(settings);

            if (factory is null)
                throw new InvalidOperationException($"Scale type '{settings.ScaleType}' is not supported.");

            try
            {
                this.scaleDevice = factory.Create(settings);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Scale cannot be created.", ex);
            }

            // Initialize runs outside the try, so its exceptions propagate without wrapping.
            this.scaleDevice.Initialize();

            // The subscription keeps a strong reference and runs on the publishing thread, so the
            // device is released synchronously while the application closes.
            this.eventAggregator
                .GetEvent<ApplicationClosingEvent>()
                .Subscribe(this.OnAppClosing, ThreadOption.PublisherThread, true);
        }

        private IScaleDeviceFactory GetScaleFactoryOrDefault(ScaleModuleSettings settings)
        {
            return this.factories.FirstOrDefault(i => i.CanCreate(settings));
        }

        private void OnAppClosing(EventContext obj)
        {
            this.scaleDevice?.Dispose();
        }

        public void Dispose()
        {
            this.scaleDevice?.Dispose();
        }
    }
}
