/*
 * Maps the weight kind character to valid, negative or invalid.
 */
namespace CyroRex.PosScale.Protocols.Apollo
{
    internal enum ApolloScaleMeasureWeightKind
    {
        Valid = (byte)' ',
        Invalid = (byte)'F',
        ValidNegative = (byte)'-'
    }
}
