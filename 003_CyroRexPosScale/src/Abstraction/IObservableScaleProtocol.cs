/*
 * Defines the contract for turning text pushed by a scale into a typed reading.
 */
namespace CyroRex.PosScale.Abstraction
{
    internal interface IObservableScaleProtocol<T>
    {
        T Parse(string rawScaleData);
    }
}
