using CyroRex.BrariVo.Configuration;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
using System;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Configuration
{
    /// <summary>
    /// Typed view over the module settings, with each section read by its property name.
    /// </summary>
    internal class BrariVoSettings : PosTerminalModuleSettings
    {
        private readonly PosTerminalModuleSettings settings;

        public BrariVoSettings(PosTerminalModuleSettings settings) : base(settings)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>
        /// Gets the terminal transport module configuration.
        /// </summary>
        public BrariVoTransportSettings Transport => this.settings.GetComplexValue<BrariVoTransportSettings>(nameof(Transport));

        /// <summary>
        /// Gets the terminal session configuration.
        /// </summary>
        public BrariVoSessionSettings Session => this.settings.GetComplexValue<BrariVoSessionSettings>(nameof(Session));

        /// <summary>
        /// Gets the terminal printing settings.
        /// </summary>
        public BrariVoPrintSettings Printing => this.settings.GetComplexValue<BrariVoPrintSettings>(nameof(Printing));

        /// <summary>
        /// Binds the settings to the terminal library configuration object.
        /// </summary>
        public void BindTo(AxaTerminalConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

            // Transport is written before Session is validated, so a bad device ID throws after
            // the endpoint has already been set on the configuration.
            this.Transport.BindTo(configuration.Transport);
            this.Session.BindTo(configuration.Session);
        }
    }
}
