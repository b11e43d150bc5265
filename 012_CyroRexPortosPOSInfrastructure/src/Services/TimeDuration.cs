namespace CyroRex.Portos.POS.Infrastructure.Services
{
    /// <summary>
    /// Values are the toast durations; Short is 2000, Medium 4000 and Long 6000.
    /// </summary>
    public enum TimeDuration
    {
        Short = 2000,
        Medium = 4000,
        Long = 6000,
    }
}
