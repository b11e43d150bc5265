// Stand-in for the maker's CyroRex.Common.IFreezable: an object that can be frozen and unfrozen.
using System;

namespace CyroRex.Common
{
    public interface IFreezable
    {
        bool IsFrozen { get; }

        event EventHandler IsFrozenChanged;

        void Freeze();

        void Unfreeze();
    }
}
