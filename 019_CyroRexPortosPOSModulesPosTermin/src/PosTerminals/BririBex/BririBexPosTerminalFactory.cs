/*
 * Creates the card-terminal implementation when the module settings name the BririBex protocol.
 * The settings are bound into a terminal configuration, a terminal client is built from that
 * configuration, and the container builds the POS terminal around the client.
 */
using System;
using Microsoft.Extensions.Logging;
using Unity;
using Unity.Resolution;
using CyroRex.BrariVo;
using CyroRex.BrariVo.Configuration;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Configuration;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex
{
    /// <summary>
    /// Builds an BririBex-backed POS terminal from module settings; picked when CanCreate matches the
    /// configured protocol name.
    /// </summary>
    internal sealed class BririBexPosTerminalFactory : IPosTerminalFactory
    {
        /// <summary>
        /// Compared in CanCreate by exact, case-sensitive string equality.
        /// </summary>
        private const string SupportedProtocolName = "BririBex";

        private readonly ILoggerFactory loggerFactory;

        private readonly IUnityContainer unityContainer;

        public BririBexPosTerminalFactory(
            ILoggerFactory loggerFactory,
            IUnityContainer unityContainer)
        {
            this.loggerFactory = loggerFactory
                ?? throw new ArgumentNullException(nameof(loggerFactory));

            this.unityContainer = unityContainer
                ?? throw new ArgumentNullException(nameof(unityContainer));
        }

        public bool CanCreate(
            PosTerminalModuleSettings settings)
        {
            // Null settings or a null protocol give false rather than throwing.
            return settings?.Protocol?.Name == SupportedProtocolName;
        }

        public IPosTerminal Create(
            PosTerminalModuleSettings settings)
        {
            if (settings is null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Each Create call builds a new configuration and a new terminal client, so terminals
            // from separate calls do not share a client.
            var terminalConfiguration = new AxaTerminalConfiguration();

            var brariVoSettings = new BrariVoSettings(settings);

            brariVoSettings.BindTo(terminalConfiguration);

            var axaTerminal = AxaTerminal.Create(
                terminalConfiguration,
                loggerFactory);

            // The overrides inject the new client and the printing section of the same settings;
            // every other constructor dependency comes from the container.
            var bririBexPosTerminal = unityContainer.Resolve<BririBexPosTerminal>(
                new DependencyOverride<AxaTerminal>(
                    axaTerminal),
                new DependencyOverride<BrariVoPrintSettings>(
                    brariVoSettings.Printing));

            return bririBexPosTerminal;
        }
    }
}
