/*
 * Builds a FirstData POS terminal when the configured protocol name is "FirstData". The
 * serial-port settings become a SerialPort, and that port is wrapped in a serial transport whose
 * converter produces FirstDataResponseMessage values. The transport, inside a Terminal, is then
 * handed to FirstDataPosTerminal together with the interaction service.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.FirstData
{
    using System;
    using CyroRex.Portos.POS.Infrastructure.Services;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;
    using CyroRex.PosTerminal;
    using CyroRex.PosTerminal.Protocols.FirstData;
    using CyroRex.PosTerminal.Protocols.FirstData.Models;
    using CyroRex.PosTerminal.Transport;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Picked when Protocol:Name is "FirstData"; like Printec, this protocol only talks over a serial port.
    /// </summary>
    internal class FirstDataPosTerminalFactory : IPosTerminalFactory
    {
        private const string SupportedProtocolName = "FirstData";
        private readonly IInteractionService interactionService;
        private readonly ILoggerFactory loggerFactory;

        public FirstDataPosTerminalFactory(IInteractionService interactionService, ILoggerFactory loggerFactory)
        {
            this.interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        }

        /// <summary>
        /// Null settings or a null Protocol give false instead of throwing; the name comparison is
        /// exact and case-sensitive.
        /// </summary>
        public bool CanCreate(PosTerminalModuleSettings settings) => settings?.Protocol?.Name == SupportedProtocolName;

        public IPosTerminal Create(PosTerminalModuleSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Declared before the try so that the port built inside it can be used after the
            // catch.
            var serialPort = default(System.IO.Ports.SerialPort);

            try
            {
                serialPort = settings.SerialPort.CreateSerialPort();
            }
            catch (Exception ex)
            {
                // Any exception thrown while building the port, whatever its type, comes out as
                // one InvalidOperationException with the original kept as the inner exception.
                // Callers therefore see a single error kind for bad serial settings.
                throw new InvalidOperationException("Invalid Serial port settings.", ex);
            }

            var transport = new SerialTransport<FirstDataResponseMessage>(new SerialCommandConverter<FirstDataResponseMessage>(), serialPort, this.loggerFactory);
            return new FirstDataPosTerminal(new Terminal(transport), this.interactionService);
        }
    }
}
