/*
 * Builds the CalveTec card terminal from module settings. CanCreate compares the protocol name
 * exactly and case-sensitively, and returns false when the settings or their Protocol are null.
 * Create wraps the settings in CalveTecPosTerminalSettings, lets them open the device with the
 * logger factory, and passes that device and the interaction service to a new CalveTecPosTerminal.
 * Create does not call CanCreate itself, so it depends on the settings having been matched
 * beforehand.
 */
using System;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
using CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CalveTec.Configuration;
using Microsoft.Extensions.Logging;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CalveTec
{
    /// <summary>
    /// Picked when Protocol:Name is "CalveTec"; the fiscal printer is reached over TCP/IP or a
    /// serial port, as Protocol:Communication says.
    /// </summary>
    internal sealed class CalveTecPosTerminalFactory : IPosTerminalFactory
    {
        private const string SupportedProtocolName = "CalveTec";
        private readonly ILoggerFactory loggerFactory;
        private readonly IInteractionService interactionService;

        public CalveTecPosTerminalFactory(ILoggerFactory loggerFactory, IInteractionService interactionService)
        {
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            this.interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
        }

        public bool CanCreate(PosTerminalModuleSettings settings) => settings?.Protocol?.Name == SupportedProtocolName;

        public IPosTerminal Create(PosTerminalModuleSettings settings)
        {
            // A fresh device is built on every call, using whatever the configuration holds at
            // that moment.
            var device = new CalveTecPosTerminalSettings(settings).CreateDevice(this.loggerFactory);
            return new CalveTecPosTerminal(device, this.interactionService);
        }
    }
}
