namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// Char code for the card category, as carried in the CardType field.
    /// </summary>
    public enum CardType
    {
        /// <summary>
        /// unspecified card; host itentifies this card as payment card; fleet too
        /// </summary>
        Pay = 'P',

        /// <summary> meal card </summary>
        Meal = 'M',

        /// <summary> loyalty </summary>
        Loyalty = 'L',
    }
}
