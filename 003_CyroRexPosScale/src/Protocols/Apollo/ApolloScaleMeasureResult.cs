/*
 * Holds one decoded reading, exposing validity and stability as booleans over the raw status
 * chars.
 */
namespace CyroRex.PosScale.Protocols.Apollo
{
    public sealed class ApolloScaleMeasureResult
    {
        /// <summary>
        /// Weight and unit are null when the kind is Invalid.
        /// </summary>
        internal ApolloScaleMeasureResult(ApolloScaleMeasureWeightKind weightKind, ApolloScaleMeasureStabilityStatus stabilityStatus, decimal? weight, string unit)
        {
            WeightKind = weightKind;
            StabilityStatus = stabilityStatus;
            Weight = weight;
            Unit = unit;
        }

        internal ApolloScaleMeasureWeightKind WeightKind { get; }

        /// <summary>
        /// Only the 'F' kind is invalid; any other value counts as valid.
        /// </summary>
        public bool IsValid => WeightKind != ApolloScaleMeasureWeightKind.Invalid;

        internal ApolloScaleMeasureStabilityStatus StabilityStatus { get; }

        public bool IsStable => StabilityStatus == ApolloScaleMeasureStabilityStatus.Stable;

        public decimal? Weight { get; }

        public string Unit { get; }
    }
}
