using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;

using Prism.Modularity;

namespace CyroRex.Portos.POS
{
    internal sealed partial class Bootstrapper
    {
        /// <summary>
        /// Adds the MEF exports of a loaded module's assembly to <see cref="AggregateCatalog"/>,
        /// once per assembly, so the view models it exports become resolvable by name.
        /// </summary>
        private void LoadModuleExports(ModuleInfo moduleInfo)
        {
            var moduleAssembly = Type.GetType(moduleInfo.ModuleType, true).Assembly;

            if (AggregateCatalog.Catalogs.OfType<AssemblyCatalog>().Any(catalog => catalog.Assembly == moduleAssembly))
            {
                return;
            }

            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(moduleAssembly));
        }
    }
}
