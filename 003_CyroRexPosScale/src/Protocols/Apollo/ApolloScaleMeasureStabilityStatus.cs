/*
 * Maps the stability character of a response frame to a status.
 */
namespace CyroRex.PosScale.Protocols.Apollo
{
    internal enum ApolloScaleMeasureStabilityStatus
    {
        Stable = (byte)'S',
        Unstable = (byte)'U'
    }
}
