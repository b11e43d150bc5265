/*
 * Typed view over generic module settings. Each property calls GetValue or GetCollection with its
 * own name every time it is read, so the configuration keys must match these property names
 * exactly, for example DisplayType, PortName and IdleTimeout.
 */
using CyroRex.Portos.POS.Infrastructure.Models;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.CustomerDisplayModule.Models
{
    internal sealed class CustomerDisplayModuleSettings : PosModuleSettings
    {
        public CustomerDisplayModuleSettings(PosModuleSettings baseSettings) : base(baseSettings)
        {
        }

        public string DisplayType => GetValue<string>(nameof(DisplayType));

        public string PortName => GetValue<string>(nameof(PortName));

        public int BaudRate => GetValue<int>(nameof(BaudRate));

        public int ColumnsCount => GetValue<int>(nameof(ColumnsCount));

        public int RowsCount => GetValue<int>(nameof(RowsCount));

        public int IdleTimeout => GetValue<int>(nameof(IdleTimeout));

        public IReadOnlyList<string> IdleMessages => GetCollection<string>(nameof(IdleMessages));
    }
}
