/*
 * Contract for an active scale: a disposable device started by Initialize after construction.
 */
using System;

namespace CyroRex.Portos.POS.Modules.ScaleModule
{
    internal interface IScaleDevice : IDisposable
    {
        void Initialize();
    }
}
