/*
 * Names of the regions for notifications, popups and the main content; each value equals the name
 * of its constant.
 */
namespace CyroRex.Portos.POS.Infrastructure
{
    public static class RegionNames
    {
        public const string NotificationRegion = "NotificationRegion";
        public const string PopupRegion = "PopupRegion";
        public const string MainRegion = "MainRegion";
    }
}
