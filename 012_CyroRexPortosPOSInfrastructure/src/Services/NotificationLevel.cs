/*
 * Severity levels start at 1, so the default value 0 names no member.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public enum NotificationLevel
    {
        Undefined = 1,
        Info = 2,
        Notice = 3,
        Warning = 4,
        Error = 5,
        Alert = 6,
    }
}
