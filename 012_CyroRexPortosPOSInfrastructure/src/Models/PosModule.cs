using System;
using System.Linq;
using System.Reflection;
using Prism.Modularity;

namespace CyroRex.Portos.POS.Infrastructure.Models
{
    /// <summary>
    /// Base of the modules that carry settings. Name is the module's [Module] name, which is also
    /// the key of its settings section (Modules:Name); the module initializer assigns Settings
    /// before Initialize runs.
    /// </summary>
    public abstract class PosModule : IPosModule
    {
        protected PosModule()
        {
            var type = GetType();
            Name = type.GetCustomAttribute<ModuleAttribute>()?.ModuleName ?? type.Name;
            DependsOn = type.GetCustomAttributes<ModuleDependencyAttribute>().Select(a => a.ModuleName).ToArray();
        }

        public string Name { get; }

        public string[] DependsOn { get; }

        public PosModuleSettings Settings { get; set; }

        public abstract void Initialize();

        protected T GetSettingsAs<T>(Func<PosModuleSettings, T> factory)
        {
            if (factory is null)
                throw new ArgumentNullException(nameof(factory));

            return factory(Settings ?? throw new InvalidOperationException($"Settings of module {Name} are not set."));
        }
    }
}
