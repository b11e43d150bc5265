/*
 * Holds shared constants, including one timeout value for notification get requests.
 */
namespace CyroRex.Portos.POS.Infrastructure
{
    public static class Constants
    {
        public const int NotificationGetRequestTimeout = 3000;
    }
}
