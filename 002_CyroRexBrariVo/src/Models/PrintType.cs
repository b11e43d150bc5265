namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Whose slip a print text belongs to, cast from the integer the terminal sends; any code other
    /// than <see cref="ToCustomer"/> comes through as it is.
    /// </summary>
    public enum PrintType
    {
        ToCustomer = 1,
    }
}
