/*
 * Wraps the module's base settings to expose FilePath, the file that deletion lines are appended
 * to, read with null as default.
 */
using CyroRex.Portos.POS.Infrastructure.Models;

namespace CyroRex.Portos.POS.Modules.SaleDeletionsModule.Models
{
    internal sealed class SaleDeletionModuleSettings : PosModuleSettings
    {
        public SaleDeletionModuleSettings(PosModuleSettings baseSettings) : base(baseSettings)
        {
        }

        public string FilePath => GetValue<string>(nameof(FilePath), null);
    }
}
