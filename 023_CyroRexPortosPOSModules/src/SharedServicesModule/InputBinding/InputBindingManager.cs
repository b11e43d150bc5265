/*
 * Keeps input-binding areas keyed by name and creates each one on its first request, so later
 * calls with the same name share that area and its bindings.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.SharedServicesModule.InputBinding.Models;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.SharedServicesModule.InputBinding
{
    internal class InputBindingManager : IInputBindingManager
    {
        private readonly IDictionary<string, InputBindingArea> areas;

        public InputBindingManager()
        {
            areas = new Dictionary<string, InputBindingArea>();
        }

        public IInputBindingArea GetArea(string areaName)
        {
            // Uses the default dictionary comparer, so names are case-sensitive, and a null name
            // throws from the dictionary.
            if (!ContainsAreaWithName(areaName))
            {
                areas.Add(areaName, new InputBindingArea(areaName));
            }

            return areas[areaName];
        }

        public bool ContainsAreaWithName(string areaName)
        {
            return areas.ContainsKey(areaName);
        }
    }
}
