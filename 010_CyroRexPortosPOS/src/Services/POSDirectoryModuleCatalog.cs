using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Prism.Modularity;

namespace CyroRex.Portos.POS.Services
{
  /// <summary>
  /// The modules added by name, and besides them the modules found in the assemblies of
  /// <see cref="ModulePath"/>: each IModule class under its [Module] name (else its type name),
  /// after the modules its [ModuleDependency] attributes name.
  /// </summary>
  internal class POSDirectoryModuleCatalog : ModuleCatalog
  {
    public string ModulePath { get; set; }

    public override void Initialize()
    {
      if (!string.IsNullOrEmpty(ModulePath) && Directory.Exists(ModulePath))
      {
        foreach (var assemblyFilePath in Directory.GetFiles(ModulePath, "*.dll"))
        {
          AddModulesOf(Assembly.LoadFrom(assemblyFilePath));
        }
      }

      base.Initialize();
    }

    private void AddModulesOf(Assembly assembly)
    {
      // Module types are found again by their assembly-qualified name, which the default load
      // context does not see for an assembly loaded from a file.
      AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => args.Name == assembly.FullName ? assembly : null;

      var moduleTypes = assembly.GetExportedTypes()
        .Where(type => type.IsClass && !type.IsAbstract && typeof(IModule).IsAssignableFrom(type));

      foreach (var moduleType in moduleTypes)
      {
        var moduleName = moduleType.GetCustomAttribute<ModuleAttribute>()?.ModuleName ?? moduleType.Name;

        // A module already in the catalog, by name or by type, is not added twice.
        if (Modules.Any(m => m.ModuleName == moduleName || m.ModuleType == moduleType.AssemblyQualifiedName))
        {
          continue;
        }

        var dependsOn = moduleType.GetCustomAttributes<ModuleDependencyAttribute>().Select(a => a.ModuleName).ToArray();
        AddModule(moduleName, moduleType.AssemblyQualifiedName, dependsOn);
      }
    }
  }
}
