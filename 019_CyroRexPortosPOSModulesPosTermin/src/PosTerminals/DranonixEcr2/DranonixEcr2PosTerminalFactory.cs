/*
 * Builds the Dranonix ECR2 terminal. It wraps the module settings in ECR2PosTerminalSettings,
 * binds them into a new terminal configuration and creates ECR2PaymentTerminal with the logger
 * factory. That terminal is then wrapped in DranonixEcr2PosTerminal. Binding runs before the
 * terminal is constructed, so transport setting errors surface from Create.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.DranonixEcr2
{
    using System;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.DranonixEcr2.Configuration;
    using CyroRex.PosTerminal.Dranonix;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Picked when Protocol:Name is "DranonixEcr2"; the protocol version is not checked.
    /// </summary>
    internal class DranonixEcr2PosTerminalFactory : IPosTerminalFactory
    {
        private const string SupportedProtocolName = "DranonixEcr2";
        private readonly ILoggerFactory loggerFactory;
        private readonly IInteractionService interactionService;

        public DranonixEcr2PosTerminalFactory(ILoggerFactory loggerFactory, IInteractionService interactionService)
        {
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            this.interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
        }

        /// <summary>
        /// The null-conditional chain returns false instead of throwing when settings or Protocol
        /// is null, and the name match is case-sensitive.
        /// </summary>
        public bool CanCreate(PosTerminalModuleSettings settings) => settings?.Protocol?.Name == SupportedProtocolName;

        public IPosTerminal Create(PosTerminalModuleSettings settings)
        {
            // A null settings argument is rejected by the ECR2PosTerminalSettings constructor with
            // ArgumentNullException.
            var posTerminalModuleSettings = new ECR2PosTerminalSettings(settings);
            var configuration = new ECR2PaymentTerminalConfiguration();
            // Fills the transport fields before the configuration goes to ECR2PaymentTerminal. An
            // unknown communication type or an unparsable address throws here.
            posTerminalModuleSettings.BindTo(configuration);
            var ecr2PaymentTerminal = new ECR2PaymentTerminal(configuration, this.loggerFactory);
            var posTerminal = new DranonixEcr2PosTerminal(ecr2PaymentTerminal, this.interactionService);
            return posTerminal;
        }
    }
}
