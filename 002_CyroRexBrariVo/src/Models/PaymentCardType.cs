namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Payment card type code, cast from the integer the terminal sends.
    /// </summary>
    public enum PaymentCardType
    {
    }
}
