/*
 * Sets up the sale deletions feature: Initialize wraps the module settings, stops if they are
 * inactive, and otherwise resolves the service with those settings injected.
 */
using Unity;
using Unity.Resolution;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Modules.SaleDeletionsModule.Models;
using CyroRex.Portos.POS.Modules.SaleDeletionsModule.Services;
using Prism.Modularity;
using System;

namespace CyroRex.Portos.POS.Modules.SaleDeletionsModule
{
    [Module(ModuleName = "SaleDeletions")]
    public class SaleDeletionsModule : PosModule
    {
        private readonly IUnityContainer unityContainer;

        public SaleDeletionsModule(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer ?? throw new ArgumentNullException(nameof(unityContainer));
        }

        public override void Initialize()
        {
            var settings = GetSettingsAs(s => new SaleDeletionModuleSettings(s));

            if (!settings.IsActive)
            {
                return;
            }

            // The resolved instance is not kept; its constructor subscribes to events with strong
            // references, which keeps it alive, so resolving it is what starts the logging.
            unityContainer.Resolve<SaleDeletionsService>(new DependencyOverride<SaleDeletionModuleSettings>(settings));
        }
    }
}
