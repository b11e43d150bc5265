/*
 * Reads typed values from one configuration section. Each getter defaults its key to the calling
 * member's name, so a property of a derived class can call GetValue<T>() and read the key that
 * matches its own name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Configuration;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Infrastructure.Models
{
    public class PosModuleSettings
    {
        public IConfigurationSection ConfigurationSection { get; }

        /// <summary>
        /// Shares the other instance's section, so both read the same settings.
        /// </summary>
        public PosModuleSettings(PosModuleSettings settings) : this(settings.ConfigurationSection)
        { }

        public PosModuleSettings(IConfigurationSection configurationSection)
        {
            // A null section throws at once rather than on the first read.
            ConfigurationSection = configurationSection ?? throw new ArgumentNullException(nameof(configurationSection));
        }

        /// <summary>
        /// With the key absent, the configuration binder returns defaultValue.
        /// </summary>
        public T GetValue<T>([CallerMemberName] string key = "", T defaultValue = default)
        {
            return ConfigurationSection.GetValue<T>(key, defaultValue);
        }

        public T GetComplexValue<T>([CallerMemberName] string key = "") where T : new()
        {
            return ConfigurationSection.GetComplexValue<T>(key);
        }

        public T GetComplexValue<T>(Func<IConfigurationSection, T> valueFactory, [CallerMemberName] string key = "")
        {
            return ConfigurationSection.GetComplexValue(valueFactory, key);
        }

        public IReadOnlyList<T> GetCollection<T>([CallerMemberName] string key = "")
        {
            return ConfigurationSection.GetCollection<T>(key);
        }

        /// <summary>
        /// A missing "Active" key reads as false.
        /// </summary>
        public bool IsActive => ConfigurationSection.GetValue<bool>("Active");
    }
}
