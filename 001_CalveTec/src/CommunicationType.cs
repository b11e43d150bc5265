namespace CalveTec
{
    /// <summary>
    /// Vyber typu komunikacia
    /// 
    /// TCP            : 100 Mbit ethernetové rozhraní, 
    /// COM(SerialPort): RS232 sériový port, USB rozhraní
    /// </summary>
    public enum CommunicationType
    {

        /// <summary>
        /// TCP   : 100 Mbit ethernetové rozhraní
        /// </summary>
        TCP = 0,

        /// <summary>
        /// RS232 sériový port, USB rozhraní
        /// Com port
        ///  
        /// </summary>
        SerialPort = 1
    }
}
