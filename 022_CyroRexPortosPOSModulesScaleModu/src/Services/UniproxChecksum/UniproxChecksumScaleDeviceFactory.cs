/*
 * Creates push-based Uniprox devices through the Unity container. Both "Dibal" and
 * "UniproxChecksum" select it, ignoring case, and null settings or a null type return false
 * through the == true comparisons.
 */
using Unity;
using Unity.Resolution;
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;
using System;

namespace CyroRex.Portos.POS.Modules.ScaleModule.Services.UniproxChecksum
{
    internal sealed class UniproxChecksumScaleDeviceFactory : IScaleDeviceFactory
    {
        private readonly IUnityContainer container;

        public UniproxChecksumScaleDeviceFactory(IUnityContainer container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public bool CanCreate(ScaleModuleSettings settings)
        {
            return settings?.ScaleType?.Equals("Dibal", StringComparison.InvariantCultureIgnoreCase) == true
                || settings?.ScaleType?.Equals("UniproxChecksum", StringComparison.InvariantCultureIgnoreCase) == true;
        }

        public IScaleDevice Create(ScaleModuleSettings settings)
        {
            // The override supplies this settings instance, while the logger factory, auth
            // manager, PLU manager and event aggregator are resolved from the container.
            return this.container.Resolve<UniproxChecksumScaleDevice>(new DependencyOverride<ScaleModuleSettings>(settings));
        }
    }
}
