/*
 * Lists the transport kinds; TcpIp is 0, so it is the default.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CalveTec.Configuration
{
    internal enum CalveTecCommunicationType
    {
        TcpIp,
        SerialPort
    }
}
