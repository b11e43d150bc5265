using System.IO.Ports;
using System.Net;
using System.Text;

namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Specifies configuration for a specific payment terminal.
    /// </summary>
    public sealed class ECR2PaymentTerminalConfiguration
    {
        /// <summary>
        /// Registers the code-page provider once per process, before any instance can call
        /// Encoding.GetEncoding for "windows-1250"; without it that call fails under .NET Standard.
        /// </summary>
        static ECR2PaymentTerminalConfiguration()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Gets or sets the type of transport that is used for communications with payment terminal.
        /// </summary>
        public TransportType TransportType { get; set; }

        /// <summary>
        /// Gets or sets the encoding used for data exchange. Default is Windows-1250.
        /// </summary>
        public Encoding Encoding { get; set; } = Encoding.GetEncoding("windows-1250");

        /// <summary>
        /// Gets or sets the configuration for serial transport.
        /// </summary>
        public SerialTransportConfiguration SerialTransport { get; set; } = new SerialTransportConfiguration();

        /// <summary>
        /// Gets or sets the configuration for network transport.
        /// </summary>
        public TcpIpTransportConfiguration TcpIp { get; set; } = new TcpIpTransportConfiguration();
    }

    /// <summary>
    /// Represents the configuration for a serial transport.
    /// </summary>
    public sealed class SerialTransportConfiguration
    {
        /// <summary>
        /// Gets or sets the port name. Default is COM3.
        /// </summary>
        public string PortName { get; set; } = "COM3";

        /// <summary>
        /// Gets or sets the baud rate. Default is 9600.
        /// </summary>
        public int BaudRate { get; set; } = 9600;

        /// <summary>
        /// Gets or sets the data bits per byte. Default is 8.
        /// </summary>
        public int DataBits { get; set; } = 8;

        /// <summary>
        /// Gets or sets the parity bit. Default is None.
        /// </summary>
        public Parity Parity { get; set; }

        /// <summary>
        /// Gets or sets the stop bit. Default is 1.
        /// </summary>
        public StopBits StopBits { get; set; } = StopBits.One;

        /// <summary>
        /// Gets or sets the handshake protocol.
        /// </summary>
        public Handshake Handshake { get; set; }

        /// <summary>
        /// Creates a new, unopened port on every call, so the caller owns it and must dispose it.
        /// </summary>
        internal SerialPort CreateSerialPort()
        {
            // Handshake is set after construction because the constructor used here has no
            // parameter for it.
            return new SerialPort(this.PortName, this.BaudRate, this.Parity, this.DataBits, this.StopBits)
            {
                Handshake = this.Handshake,
            };
        }
    }

    /// <summary>
    /// Represents the configuration for a TCP/IP transport.
    /// </summary>
    public sealed class TcpIpTransportConfiguration
    {
        /// <summary>
        /// Gets or sets the IP address of the payment terminal. Default is 192.168.1.2.
        /// </summary>
        public IPAddress IPAddress { get; set; } = IPAddress.Parse("192.168.1.2");

        /// <summary>
        /// Gets or sets the port number used for communication. Default is 20008.
        /// </summary>
        public int Port { get; set; } = 20008;

        /// <summary>
        /// Builds the endpoint from the current values, so changes made after configuration are
        /// picked up on the next call.
        /// </summary>
        internal IPEndPoint CreateIPEndPoint()
        {
            return new IPEndPoint(this.IPAddress, this.Port);
        }
    }
}
