/*
 * Creates Nixdorf devices through the Unity container when ScaleType equals "Nixdorf", ignoring
 * case; null settings or a null type return false.
 */
using Unity;
using Unity.Resolution;
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;
using System;

namespace CyroRex.Portos.POS.Modules.ScaleModule.Services.Nixdorf
{
    internal sealed class NixdorfScaleDeviceFactory : IScaleDeviceFactory
    {
        private readonly IUnityContainer container;

        private const string SupportedScaleType = "Nixdorf";

        public NixdorfScaleDeviceFactory(IUnityContainer container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public bool CanCreate(ScaleModuleSettings settings)
        {
            return settings?.ScaleType?
                .Equals(SupportedScaleType, StringComparison.InvariantCultureIgnoreCase) ?? false;
        }

        public IScaleDevice Create(ScaleModuleSettings settings)
        {
            // The override injects this settings instance into the device constructor, while the
            // logger factory and event aggregator are resolved from the container.
            return this.container.Resolve<NixdorfScaleDevice>(new DependencyOverride<ScaleModuleSettings>(settings));
        }
    }
}
