namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Represents a command that fills a request packet and reads its response packet.
    /// </summary>
    /// <typeparam name="TResponse">Type of the result read from the response packet.</typeparam>
    internal interface ICommand<TResponse>
    {
        void BindTo(RequestPacketBuilder builder);

        TResponse ProcessResponse(ResponsePacket packet);
    }
}
