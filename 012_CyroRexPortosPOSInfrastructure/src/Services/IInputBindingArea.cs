/*
 * A named area that holds its own grouped input binding collection.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IInputBindingArea
    {
        string Name { get; }
        IGroupedInputBindingCollection InputBindings { get; }
    }
}
