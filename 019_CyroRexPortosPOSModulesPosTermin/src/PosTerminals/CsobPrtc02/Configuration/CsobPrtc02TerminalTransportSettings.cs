/*
 * Converts the transport section of the terminal settings, IP address, port and acknowledgement
 * timeout, into a Prtc02TerminalTransportConfiguration. An address that IPAddress.TryParse cannot
 * parse raises InvalidOperationException.
 */
using CyroRex.PosTerminal.Prtc02;
using System;
using System.Net;
using System.Text;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Configuration
{
    internal sealed class CsobPrtc02TerminalTransportSettings
    {
        public string IpAddress { get; set; }

        public int Port { get; set; }

        public int AckTimeoutSeconds { get; set; }

        internal Prtc02TerminalTransportConfiguration ToTransportConfiguration()
        {
            var isValidAddress = IPAddress.TryParse(this.IpAddress, out IPAddress address);
            if (!isValidAddress)
            {
                throw new InvalidOperationException("IP address configuration is invalid.");
            }

            var endpoint = new IPEndPoint(address, this.Port);
            // The setting is in whole seconds, so 5 becomes a 5-second TimeSpan.
            var timeout = TimeSpan.FromSeconds(this.AckTimeoutSeconds);

            var result = new Prtc02TerminalTransportConfiguration(endpoint, timeout, (Encoding)null);
            return result;
        }
    }
}
