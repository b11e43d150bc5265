namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Specifies the transport used for communication with the payment terminal.
    /// </summary>
    public enum TransportType
    {
        SerialPort,
        TcpIp,
    }
}
