using System;
using CyroRex.CalveTecAdapter;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CalveTec.Configuration
{
    /// <summary>
    /// Adds the CalveTec-specific values on top of the module settings and turns them into a
    /// device. The properties read the configuration again each time they are accessed.
    /// CreateDevice chooses a serial connection, which needs only the port name from the base
    /// settings, or a TCP/IP connection to a host and port.
    /// </summary>
    internal class CalveTecPosTerminalSettings : PosTerminalModuleSettings
    {
        private readonly PosTerminalModuleSettings settings;

        public CalveTecPosTerminalSettings(PosTerminalModuleSettings settings)
            : base(settings)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>
        /// Read from the Protocol section, next to Name and Version; TcpIp when it is not set.
        /// </summary>
        public CalveTecCommunicationType CommunicationType => this.settings.Protocol.ConfigurationSection.GetValue<CalveTecCommunicationType>("Communication");

        /// <summary>
        /// Bound from the "TcpIp" section through the base settings' GetComplexValue.
        /// </summary>
        public CalveTecTcpIpSettings TcpIp => this.settings.GetComplexValue<CalveTecTcpIpSettings>("TcpIp");

        public CalveTecDevice CreateDevice(ILoggerFactory loggerFactory)
        {
            var communicationType = this.CommunicationType;

            // Any value other than SerialPort, including the default, falls through to the TCP/IP
            // branch.
            if (communicationType == CalveTecCommunicationType.SerialPort)
            {
                return new CalveTecDevice(this.SerialPort.PortName, loggerFactory);
            }

            // Read into a local once, so the host and the port come from the same binding.
            var tcpIp = this.TcpIp;
            return new CalveTecDevice(tcpIp.HostName, tcpIp.Port, loggerFactory);
        }
    }

    /// <summary>
    /// Bound from the "TcpIp" section.
    /// </summary>
    internal sealed class CalveTecTcpIpSettings
    {
        public string HostName { get; set; }

        public int Port { get; set; }
    }
}
