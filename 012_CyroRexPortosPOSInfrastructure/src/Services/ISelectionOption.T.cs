/*
 * Adds a typed Value to a labelled selection option.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface ISelectionOption<T> : ISelectionOption
    {
        T Value { get; }
    }
}
