using System;
using System.Collections.Generic;

namespace Microsoft.Extensions.Configuration
{
    /// <summary>
    /// Reads values of a section that are more than one setting: an object, or a list.
    /// </summary>
    public static class ConfigurationSectionExtensions
    {
        /// <summary>
        /// The subsection under key bound onto a new T; keys it lacks keep T's defaults.
        /// </summary>
        public static T GetComplexValue<T>(this IConfigurationSection self, string key) where T : new()
        {
            var value = new T();
            self.GetSection(key).Bind(value);
            return value;
        }

        public static T GetComplexValue<T>(this IConfigurationSection self, Func<IConfigurationSection, T> valueFactory, string key)
        {
            if (valueFactory is null)
                throw new ArgumentNullException(nameof(valueFactory));

            return valueFactory(self.GetSection(key));
        }

        /// <summary>
        /// The items of the subsection under key; empty when it has none.
        /// </summary>
        public static IReadOnlyList<T> GetCollection<T>(this IConfigurationSection self, string key)
        {
            return self.GetSection(key).Get<List<T>>() ?? new List<T>();
        }
    }
}
