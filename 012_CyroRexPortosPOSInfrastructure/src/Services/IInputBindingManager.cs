/*
 * Finds input binding areas by name and checks whether one exists.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IInputBindingManager
    {
        IInputBindingArea GetArea(string areaName);
        bool ContainsAreaWithName(string areaName);
    }
}
