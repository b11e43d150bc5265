using System;

namespace CyroRex.PosScale.Protocols.Nixdorf
{
    /// <summary>
    /// Holds a decoded reading and derives sign and validity from the status flags.
    /// </summary>
    public sealed class NixdorfScaleMeasureResult
    {
        /// <summary>
        /// A blank unit throws, which makes IsResponseComplete fail instead of returning a result.
        /// </summary>
        internal NixdorfScaleMeasureResult(decimal weight, string unit, NixdorfScaleMeasureResultFlags flags)
        {
            if (string.IsNullOrWhiteSpace(unit))
            {
                throw new ArgumentException("Invalid unit.", nameof(unit));
            }

            // The weight field is unsigned, so the sign comes only from this flag: 1.25 with
            // WeightIsBelowZero becomes -1.25.
            if (flags.HasFlag(NixdorfScaleMeasureResultFlags.WeightIsBelowZero))
            {
                weight = weight * -1;
            }

            Weight = weight;
            Unit = unit;
            Flags = flags;
        }

        public decimal Weight { get; }

        public string Unit { get; }

        public NixdorfScaleMeasureResultFlags Flags { get; }

        /// <summary>
        /// Zero, tare, under-minimum and negative flags do not make a reading invalid.
        /// </summary>
        public bool IsValid => !Flags.HasFlag(NixdorfScaleMeasureResultFlags.CalibrationError) &&
            !Flags.HasFlag(NixdorfScaleMeasureResultFlags.PromError) &&
            !Flags.HasFlag(NixdorfScaleMeasureResultFlags.ScaleOverloaded) &&
            !Flags.HasFlag(NixdorfScaleMeasureResultFlags.Unstable);
    }
}
