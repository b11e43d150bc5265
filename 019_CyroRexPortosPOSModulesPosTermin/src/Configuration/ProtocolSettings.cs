/*
 * Holds the terminal protocol's name and version, read as plain string keys from a configuration
 * section. It keeps that section so protocol-specific code can read more keys from it. A missing
 * key leaves Name or Version null.
 */
namespace CyroRex.Portos.POS.Modules.PosTerminalModule.Configuration
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Extensions.Configuration;

    internal sealed class ProtocolSettings
    {
        public ProtocolSettings(IConfigurationSection configurationSection)
        {
            this.ConfigurationSection = configurationSection ?? throw new ArgumentNullException(nameof(configurationSection));
            this.Name = configurationSection[nameof(this.Name)];
            this.Version = configurationSection[nameof(this.Version)];
        }

        public IConfigurationSection ConfigurationSection { get; }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
