/*
 * Wraps the module settings so the transport, session and printing sections can be read as typed
 * objects. ToPrtc02TerminalConfiguration joins the transport and session conversions into one
 * terminal configuration.
 */
using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
using CyroRex.PosTerminal.Prtc02;
using System;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Configuration
{
    internal class CsobPrtc02TerminalSettings
        : PosTerminalModuleSettings
    {
        /// <summary>
        /// The same instance is also given to the base constructor. This copy is kept for the
        /// GetComplexValue lookups.
        /// </summary>
        private readonly PosTerminalModuleSettings settings;

        public CsobPrtc02TerminalSettings(PosTerminalModuleSettings settings) : base(settings)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        #region Public properties

        /// <summary>
        /// Each read calls GetComplexValue again with the property name as the key. The same holds
        /// for Session and Printing.
        /// </summary>
        public CsobPrtc02TerminalTransportSettings Transport =>
            settings.GetComplexValue<CsobPrtc02TerminalTransportSettings>(nameof(this.Transport));

        public CsobPrtc02TerminalSessionSettings Session =>
            settings.GetComplexValue<CsobPrtc02TerminalSessionSettings>(nameof(this.Session));

        public CsobPrtc02TerminalPrintSettings Printing =>
            settings.GetComplexValue<CsobPrtc02TerminalPrintSettings>(nameof(this.Printing));

        #endregion

        /// <summary>
        /// Transport is converted first. An invalid IP address is therefore reported before any
        /// session error.
        /// </summary>
        public Prtc02TerminalConfiguration ToPrtc02TerminalConfiguration()
        {
            var transportConfig = this.Transport.ToTransportConfiguration();
            return new Prtc02TerminalConfiguration(this.Session.ToSessionConfiguration(), transportConfig);
        }
    }
}
