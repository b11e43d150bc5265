/*
 * A named area that pairs a fixed name with its own grouped binding collection, which starts
 * empty.
 */
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.SharedServicesModule.InputBinding.Models
{
    internal class InputBindingArea : IInputBindingArea
    {
        public InputBindingArea(string name)
        {
            Name = name;
            InputBindings = new GroupedInputBindingCollection();
        }

        public IGroupedInputBindingCollection InputBindings { get; }
        public string Name { get; }
    }
}
