/*
 * Builds a CsobPrtc02 POS terminal when the configured protocol name matches. Create turns the
 * module settings into protocol settings, opens a Prtc02Terminal from them, and has the Unity
 * container assemble the terminal wrapper around that terminal.
 */
using System;
using Microsoft.Extensions.Logging;
using Unity;
using Unity.Resolution;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Configuration;
using CyroRex.PosTerminal.Prtc02;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02
{
    /// <summary>
    /// Picked when Protocol:Name is "CsobPrtc02"; the terminal is reached over TCP/IP.
    /// </summary>
    internal sealed class CsobPrtc02PosTerminalFactory : IPosTerminalFactory
    {
        private const string SupportedProtocolName = "CsobPrtc02";
        private readonly ILoggerFactory loggerFactory;
        private readonly IUnityContainer unityContainer;

        public CsobPrtc02PosTerminalFactory(ILoggerFactory loggerFactory, IUnityContainer unityContainer)
        {
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            this.unityContainer = unityContainer ?? throw new ArgumentNullException(nameof(unityContainer));
        }

        /// <summary>
        /// Null settings or a null Protocol give false instead of throwing. The match is exact and
        /// case-sensitive, so "csobprtc02" is not picked.
        /// </summary>
        public bool CanCreate(PosTerminalModuleSettings settings) => settings?.Protocol?.Name == SupportedProtocolName;

        public IPosTerminal Create(PosTerminalModuleSettings settings)
        {
            if (settings is null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            var terminalSettings = new CsobPrtc02TerminalSettings(settings);
            var terminal = new Prtc02Terminal(terminalSettings.ToPrtc02TerminalConfiguration(), this.loggerFactory);

            // The overrides make Unity inject this particular Prtc02Terminal and these print
            // settings. Unity still resolves the wrapper's other constructor parameters from its
            // own registrations.
            return this.unityContainer.Resolve<CsobPrtc02PosTerminal>(
                new DependencyOverride<Prtc02Terminal>(terminal),
                new DependencyOverride<CsobPrtc02TerminalPrintSettings>(terminalSettings.Printing));
        }
    }
}
