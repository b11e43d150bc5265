namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Specifies whether the cardholder entered a PIN; the reply field holds the member's number.
    /// </summary>
    public enum PinTransactionMode
    {
        WithoutPin = 0,
        WithPin = 1,
    }
}
