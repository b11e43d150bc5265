/*
 * Chooses between the normal and the inverted mapping of a has-value check to visibility.
 */
namespace CyroRex.Portos.POS.Common.Converters
{
    public enum HasValueToVisibilityConverterBehaviour
    {
        Normal,
        Inverted
    }
}
