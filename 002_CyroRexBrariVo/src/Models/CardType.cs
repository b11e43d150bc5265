namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Card type code, cast from the integer the terminal sends.
    /// </summary>
    public enum CardType
    {
    }
}
