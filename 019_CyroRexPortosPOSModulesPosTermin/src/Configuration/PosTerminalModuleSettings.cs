/*
 * Exposes the terminal module's configuration by adding two parts to the base module settings: a
 * Protocol section read through ProtocolSettings and a SerialPort section bound to
 * SerialPortSettings.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration
{
    using CyroRex.Portos.POS.Infrastructure.Models;
    using Microsoft.Extensions.Configuration;

    internal class PosTerminalModuleSettings : PosModuleSettings
    {
        public PosTerminalModuleSettings(PosModuleSettings baseSettings)
            : base(baseSettings)
        {
        }

        public ProtocolSettings Protocol => this.GetComplexValue(c => new ProtocolSettings(c), "Protocol");

        public SerialPortSettings SerialPort => this.GetComplexValue<SerialPortSettings>("SerialPort");
    }
}
