/*
 * Creates Apollo devices through the Unity container when ScaleType equals "Apollo", ignoring
 * case; null settings or a null type return false.
 */
using Unity;
using Unity.Resolution;
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;
using System;

namespace CyroRex.Portos.POS.Modules.ScaleModule.Services.Apollo
{
    internal sealed class ApolloScaleDeviceFactory : IScaleDeviceFactory
    {
        private readonly IUnityContainer container;

        private const string SupportedScaleType = "Apollo";

        public ApolloScaleDeviceFactory(IUnityContainer container)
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
            // The override injects this exact settings instance into the ScaleModuleSettings
            // constructor parameter, while the logger factory and event aggregator come from the
            // container.
            return this.container.Resolve<ApolloScaleDevice>(new DependencyOverride<ScaleModuleSettings>(settings));
        }
    }
}
