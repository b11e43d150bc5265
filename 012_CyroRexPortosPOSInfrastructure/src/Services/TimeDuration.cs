/*
 * Medium and FourSeconds share 4000, so they compare equal and ToString may print either name.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public enum TimeDuration
    {
        VeryShort = 1000,
        Short = 2000,
        ThreeSeconds = 3000,
        FourSeconds = 4000,
        Medium = 4000,
        Long = 6000,
    }
}
