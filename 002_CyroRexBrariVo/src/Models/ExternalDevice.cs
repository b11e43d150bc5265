namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Device a data request asks the register to read, parsed from the number the terminal sends.
    /// </summary>
    public enum ExternalDevice
    {
    }
}
