/*
 * Adds Dranonix ECR2 details to the module settings: a communication type read from the protocol
 * section's Communication key, and a TcpIp section. BindTo copies the matching transport settings
 * into an ECR2PaymentTerminalConfiguration. Only the chosen transport's fields are written; the
 * others are left as the configuration object was created.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.DranonixEcr2.Configuration
{
    using System;
    using CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration;
    using CyroRex.PosTerminal.Dranonix;
    using Microsoft.Extensions.Configuration;

    internal class ECR2PosTerminalSettings : PosTerminalModuleSettings
    {
        private readonly PosTerminalModuleSettings settings;

        public ECR2PosTerminalSettings(PosTerminalModuleSettings settings)
            : base(settings)
        {
            // The wrapped settings are kept as well as passed to the base, and the TcpIp and
            // communication reads go through them.
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public ECR2CommunicationType CommunicationType => this.settings.Protocol.ConfigurationSection.GetValue<ECR2CommunicationType>("Communication");

        public ECR2TcpIpSettings TcpIp => this.settings.GetComplexValue<ECR2TcpIpSettings>("TcpIp");

        public void BindTo(ECR2PaymentTerminalConfiguration configuration)
        {
            var communicationType = this.CommunicationType;

            if (communicationType == ECR2CommunicationType.SerialPort)
            {
                configuration.TransportType = TransportType.SerialPort;
                configuration.SerialTransport.PortName = this.SerialPort.PortName;
                configuration.SerialTransport.BaudRate = this.SerialPort.BaudRate;
                configuration.SerialTransport.Parity = this.SerialPort.Parity;
                configuration.SerialTransport.DataBits = this.SerialPort.DataBits;
                // GetStopBits throws for any value other than 1, 1.5 or 2, and PosTerminalModule
                // reports that as a creation failure.
                configuration.SerialTransport.StopBits = this.SerialPort.GetStopBits();
                configuration.SerialTransport.Handshake = this.SerialPort.FlowControl;
            }
            else if (communicationType == ECR2CommunicationType.TcpIp)
            {
                configuration.TransportType = TransportType.TcpIp;
                // HostName must be a literal IP address. IPAddress.Parse does no name lookup, so a
                // host name throws FormatException and a missing value throws
                // ArgumentNullException.
                configuration.TcpIp.IPAddress = System.Net.IPAddress.Parse(this.TcpIp.HostName);
                configuration.TcpIp.Port = this.TcpIp.Port;
            }
            else
            {
                throw new NotImplementedException($"Communication type '{communicationType}' is not implemented.");
            }
        }
    }
}
