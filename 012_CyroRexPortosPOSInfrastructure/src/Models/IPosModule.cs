/*
 * Prism module with a name, the names of modules it depends on, and its own settings.
 */
using Prism.Modularity;

namespace CyroRex.Portos.POS.Infrastructure.Models
{
    public interface IPosModule : IModule
    {
        string Name { get; }
        string[] DependsOn { get; }

        PosModuleSettings Settings { get; set; }
    }
}
