namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// Char code for the device the input came from.
    /// </summary>
    public enum InputDevice
    {
        /// <summary> keyboard </summary>
        Keyboard = 'K',

        /// <summary> bar code reader </summary>
        BarCodeReader = 'B',
    }
}
