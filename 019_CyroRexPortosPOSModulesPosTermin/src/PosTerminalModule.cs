/*
 * Sets up the payment terminal when the module is active. It reads the module settings, asks a
 * fixed list of factories which one accepts them and builds the terminal. It then resolves a
 * PosTerminalService from the Unity container with that terminal injected as its IPosTerminal.
 * Terminals that implement ISupportMenuItem also add their buttons through the resolved
 * IMenuManager. Initialize fails with InvalidOperationException when no factory matches or when
 * creation throws.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule
{
    using System;
    using System.Linq;
    using CyroRex.Portos.POS.Infrastructure.Models;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CalveTec;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.FirstData;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.Printec;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.DranonixEcr2;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Services;
    using Unity;
    using Unity.Resolution;
    using Prism.Modularity;

    [Module(ModuleName = "PosTerminal")]
    [ModuleDependency("BusinessLogicModule")]
    [ModuleDependency("InteractionModule")]
    public sealed class PosTerminalModule : PosModule
    {
        private readonly IUnityContainer unityContainer;

        public PosTerminalModule(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer ?? throw new ArgumentNullException(nameof(unityContainer));
        }

        public override void Initialize()
        {
            var settings = this.GetSettingsAs(s => new PosTerminalModuleSettings(s));

            // An inactive module stops here, so no factory is resolved, no terminal is built and
            // nothing subscribes to ticket events.
            if (!settings.IsActive)
            {
                return;
            }

            var posTerminalFactory = this.GetTerminalFactoryOrDefault(settings);

            if (posTerminalFactory == null)
            {
                throw new InvalidOperationException($"POS Terminal protocol '{settings.Protocol.Name}' in version {settings.Protocol.Version} is not supported.");
            }

            IPosTerminal posTerminal;

            try
            {
                posTerminal = posTerminalFactory.Create(settings);
            }
            catch (Exception ex)
            {
                // Any creation failure, such as an unsupported stop-bit value, is rewrapped with
                // the original kept as the inner exception.
                throw new InvalidOperationException($"POS terminal cannot be created.", ex);
            }

            if (posTerminal is ISupportMenuItem terminalWithMenuButtons)
            {
                var menuManager = this.unityContainer.Resolve<IMenuManager>();
                terminalWithMenuButtons.RegisterMenuButtons(menuManager);
            }

            // The resolved service is not stored; it keeps working through the event subscriptions
            // its constructor makes. The override makes this exact terminal instance the one
            // injected.
            this.unityContainer.Resolve<PosTerminalService>(new DependencyOverride(typeof(IPosTerminal), posTerminal));
        }

        private IPosTerminalFactory GetTerminalFactoryOrDefault(PosTerminalModuleSettings settings)
        {
            var factories = this.GetFactories();
            // The first factory in GetFactories order whose CanCreate accepts the settings wins.
            // When none does, the result is null, which Initialize turns into an error naming the
            // protocol.
            var factory = factories.FirstOrDefault(i => i.CanCreate(settings));
            
            return factory;
        }

        private System.Collections.Generic.IReadOnlyCollection<IPosTerminalFactory> GetFactories()
        {
            // Every factory is resolved on each call, so the dependencies of all of them must be
            // resolvable even though only one is used.
            return new IPosTerminalFactory[]
            {
                this.unityContainer.Resolve<FirstDataPosTerminalFactory>(),
                this.unityContainer.Resolve<PrintecPosTerminalFactory>(),
                this.unityContainer.Resolve<DranonixEcr2PosTerminalFactory>(),
                this.unityContainer.Resolve<CalveTecPosTerminalFactory>(),
                this.unityContainer.Resolve<BririBexPosTerminalFactory>(),
                this.unityContainer.Resolve<CsobPrtc02PosTerminalFactory>(),
            };
        }
    }
}
