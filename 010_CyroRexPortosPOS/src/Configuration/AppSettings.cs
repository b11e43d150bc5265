/*
 * Exposes application settings by reading them from an injected IConfiguration, implementing
 * IAppSettings explicitly so these members are reachable only through the interface. Each property
 * reads its value again on every access, using the interface member's own name as the key.
 * Per-module settings are built from the subsection under "Modules" that matches the module name.
 */
using System;
using CyroRex.Portos.POS.Infrastructure.Models;
using Microsoft.Extensions.Configuration;

namespace CyroRex.Portos.POS.Configuration
{
    internal sealed class AppSettings : IAppSettings
    {
        private const string ModulesSectionName = "Modules";

        private readonly IConfiguration configuration;

        public AppSettings(IConfiguration configuration)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        string IAppSettings.ApiUrl => configuration.GetValue<string>(nameof(IAppSettings.ApiUrl));
        string IAppSettings.DeviceName => configuration.GetValue<string>(nameof(IAppSettings.DeviceName));
        string IAppSettings.Culture => configuration.GetValue<string>(nameof(IAppSettings.Culture));

        /// <summary>
        /// GetValue&lt;int&gt; yields 0 when the key is missing, so an absent threshold reads as
        /// zero rather than failing.
        /// </summary>
        int IAppSettings.LicenceNotificationDaysTreshold => configuration.GetValue<int>(nameof(IAppSettings.LicenceNotificationDaysTreshold));
        string IAppSettings.ApplicationUpdateUrl => configuration.GetValue<string>(nameof(IAppSettings.ApplicationUpdateUrl));

        PosModuleSettings IAppSettings.GetSettingsForModule(string moduleName)
        {
            if (string.IsNullOrWhiteSpace(moduleName))
            {
                throw new ArgumentException("Invalid module name", nameof(moduleName));
            }

            var modulesSection = configuration.GetSection(ModulesSectionName);
            // GetSection never returns null, so an unknown module name gives an empty section
            // rather than an error.
            var moduleSection = modulesSection.GetSection(moduleName);

            var settings = new PosModuleSettings(moduleSection);
            return settings;
        }
    }
}
