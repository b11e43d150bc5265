/*
 * Names of application-level events: navigation request and confirmation, navigation progress and
 * failure, and closing.
 */
namespace CyroRex.Portos.POS.Infrastructure.Events
{
    public enum ApplicationEvents
    {
        NavigationRequest,
        ConfirmNavigation,
        NavigationConfirmed,

        Navigating,
        Navigated,
        NavigationFailed,

        ApplicationClosing
    }
}
