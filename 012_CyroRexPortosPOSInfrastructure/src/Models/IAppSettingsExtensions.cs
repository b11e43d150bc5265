/*
 * Reads one module's settings section, either turned into a caller's type by a factory or as a
 * single key with a fallback value.
 */
using System;
using Microsoft.Extensions.Configuration;

namespace CyroRex.Portos.POS.Infrastructure.Models
{
    public static class IAppSettingsExtensions
    {
        public static T GetSettingsForModuleAs<T>(this IAppSettings self, string moduleName, Func<PosModuleSettings, T> factory)
        {
            if (factory is null)
                throw new ArgumentNullException(nameof(factory));

            return factory(self.GetSettingsForModule(moduleName));
        }

        /// <summary>
        /// Reads one key of a module's section; a missing key gives the default.
        /// </summary>
        public static T GetModuleSettingsOrDefault<T>(this IAppSettings self, string moduleName, string key, T defaultValue = default)
        {
            // GetValue converts the stored text to T, so a present value that cannot convert
            // throws instead of falling back to the default.
            return self.GetSettingsForModule(moduleName).ConfigurationSection.GetValue(key, defaultValue);
        }
    }
}
