namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.DranonixEcr2.Configuration
{
    internal enum ECR2CommunicationType
    {
        /// <summary>
        /// SerialPort is 0 and therefore the default here, the reverse of
        /// CalveTecCommunicationType.
        /// </summary>
        SerialPort,
        TcpIp
    }
}
