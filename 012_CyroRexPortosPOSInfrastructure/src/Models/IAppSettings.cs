/*
 * Application settings: API and update URLs, device name, culture, a licence notification
 * threshold in days, and per-module settings looked up by name.
 */
namespace CyroRex.Portos.POS.Infrastructure.Models
{
    public interface IAppSettings
    {
        string ApiUrl { get; }
        string DeviceName { get; }
        string Culture { get; }
        int LicenceNotificationDaysTreshold { get; }
        string ApplicationUpdateUrl { get; }
        PosModuleSettings GetSettingsForModule(string moduleName);
    }
}
