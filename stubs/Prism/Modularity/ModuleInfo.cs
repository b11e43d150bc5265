// Stand-in for Prism's module description: IModule, the module attributes, ModuleInfo and ModuleState.
using System;
using System.Collections.ObjectModel;

namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; }
    }

    /// <summary>
    /// Prism's ModuleState also has LoadingTypes and ReadyForInitialization between NotStarted and
    /// Initializing; this stub has only these three states.
    /// </summary>
    public enum ModuleState
    {
        NotStarted,
        Initializing,
        Initialized
    }

    public class ModuleInfo
    {
        public ModuleInfo(string name, string type, params string[] dependsOn)
        {
            ModuleName = name ?? throw new ArgumentNullException(nameof(name));
            ModuleType = type ?? throw new ArgumentNullException(nameof(type));
            DependsOn = new Collection<string>(dependsOn ?? new string[0]);
        }

        public string ModuleName { get; set; }

        /// <summary>
        /// The assembly-qualified name of the module's class.
        /// </summary>
        public string ModuleType { get; set; }

        public Collection<string> DependsOn { get; }

        public ModuleState State { get; set; }
    }
}
