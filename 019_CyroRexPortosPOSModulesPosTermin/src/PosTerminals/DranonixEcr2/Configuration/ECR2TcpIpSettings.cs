/*
 * Holds the IP address text and port bound from the TcpIp configuration section for ECR2 TCP/IP
 * transport.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.DranonixEcr2.Configuration
{
    internal sealed class ECR2TcpIpSettings
    {
        public string HostName { get; set; }

        public int Port { get; set; }
    }
}
