/*
 * A selection entry shown by a label and an icon name.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface ISelectionOption
    {
        string Label { get; }

        string IconName { get; }
    }
}
