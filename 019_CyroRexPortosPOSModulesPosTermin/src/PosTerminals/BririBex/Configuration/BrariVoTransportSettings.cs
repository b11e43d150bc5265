using CyroRex.BrariVo.Configuration;
using System;
using System.Net;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Configuration
{
    internal sealed class BrariVoTransportSettings
    {
        /// <summary>
        /// Gets or sets the terminal IP address.
        /// </summary>
        public string IpAddress { get; set; }
        /// <summary>
        /// Gets or sets the terminal network port.
        /// </summary>
        public int Port { get; set; }

        public void BindTo(AxaTerminalTransportConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

            // TryParse returns false for null or empty text, so a missing address fails here too.
            if (!IPAddress.TryParse(this.IpAddress, out var ipAddress))
                throw new InvalidOperationException("IP address configuration is invalid.");

            // The IPEndPoint constructor throws ArgumentOutOfRangeException for a port outside
            // 0–65535, such as the default 0 being fine but 70000 failing.
            var ipEndpoint = new IPEndPoint(ipAddress, this.Port);
            configuration.IPEndPoint = ipEndpoint;
        }
    }
}
