namespace CyroRex.BrariVo.Transport
{
    /// <summary>
    /// Link-layer bytes that acknowledge or reject a received packet.
    /// </summary>
    public enum CyroRexControlCharacter : byte
    {
        ACK = 0x06,
        NAK = 0x15,
    }
}
