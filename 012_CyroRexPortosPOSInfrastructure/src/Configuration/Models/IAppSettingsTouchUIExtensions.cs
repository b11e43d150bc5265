/*
 * Reads the TouchUI module's configuration section and binds it by property name onto a
 * TouchUIModuleSettingsDto. Keys that are left out stay null, and the DTO's interface members
 * supply the defaults.
 */
using Microsoft.Extensions.Configuration;
using CyroRex.Portos.POS.Infrastructure.Models;

namespace CyroRex.Portos.POS.Infrastructure.Configuration.Models
{
    public static class IAppSettingsTouchUIExtensions
    {
        public static ITouchUIModuleSettings GetTouchUIModuleSettings(this IAppSettings self)
        {
            PosModuleSettings settingsFacade = self.GetSettingsForModule("TouchUI");
            TouchUIModuleSettingsDto settings = new TouchUIModuleSettingsDto();
            ConfigurationBinder.Bind(settingsFacade.ConfigurationSection, settings);
            return settings;
        }
    }
}
