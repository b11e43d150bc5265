/*
 * Pairs a settings check with device creation, so callers can pick a factory through CanCreate and
 * then call its Create.
 */
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;

namespace CyroRex.Portos.POS.Modules.ScaleModule
{
    internal interface IScaleDeviceFactory
    {
        bool CanCreate(ScaleModuleSettings settings);
        IScaleDevice Create(ScaleModuleSettings settings);
    }
}
