// Stand-in for Prism's IActiveAware: an object told whether it is the active one, such as the active view of a region.
using System;

namespace Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
