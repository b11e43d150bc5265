// Stand-in for Prism's module catalog: the modules to load, checked for unique names and known, acyclic dependencies, and listed in dependency order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Modularity
{
    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void AddModule(ModuleInfo moduleInfo);

        void Initialize();
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => modules;

        public virtual void AddModule(ModuleInfo moduleInfo)
        {
            modules.Add(moduleInfo ?? throw new ArgumentNullException(nameof(moduleInfo)));
        }

        public ModuleCatalog AddModule(string moduleName, string moduleType, params string[] dependsOn)
        {
            AddModule(new ModuleInfo(moduleName, moduleType, dependsOn));
            return this;
        }

        /// <summary>
        /// Checks the catalog and puts every module after the modules it depends on, keeping the
        /// order of addition otherwise.
        /// </summary>
        public virtual void Initialize()
        {
            // A repeated module name throws the base ModularityException in this stub, where
            // Prism's ModuleCatalog throws DuplicateModuleException.
            var duplicate = modules.GroupBy(m => m.ModuleName).FirstOrDefault(g => g.Count() > 1);
            if (duplicate != null)
                throw new ModularityException(duplicate.Key, $"A module named '{duplicate.Key}' was added to the catalog more than once.");

            var byName = modules.ToDictionary(m => m.ModuleName);
            var sorted = new List<ModuleInfo>();
            var visiting = new HashSet<string>();

            void Visit(ModuleInfo module)
            {
                if (sorted.Contains(module))
                    return;

                // A dependency cycle also throws the base ModularityException here, where Prism
                // throws CyclicDependencyFoundException.
                if (!visiting.Add(module.ModuleName))
                    throw new ModularityException(module.ModuleName, $"Module '{module.ModuleName}' depends on itself through its dependencies.");

                foreach (var dependency in module.DependsOn)
                {
                    if (!byName.TryGetValue(dependency, out var dependencyModule))
                        throw new ModularityException(module.ModuleName, $"Module '{module.ModuleName}' depends on '{dependency}', which is not in the catalog.");

                    Visit(dependencyModule);
                }

                visiting.Remove(module.ModuleName);
                sorted.Add(module);
            }

            foreach (var module in modules.ToArray())
                Visit(module);

            modules.Clear();
            modules.AddRange(sorted);
        }
    }
}
