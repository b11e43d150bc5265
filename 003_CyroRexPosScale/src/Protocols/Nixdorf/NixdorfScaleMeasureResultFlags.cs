/*
 * Names the status bits decoded from a frame; bit n matches the nth flag character as received.
 */
using System;

namespace CyroRex.PosScale.Protocols.Nixdorf
{
    [Flags]
    public enum NixdorfScaleMeasureResultFlags
    {
        None = 0b0,
        Unstable = 0b1,
        WeightIsZero = 0b10,
        WeightIsBelowZero = 0b100,
        TaraIsActive = 0b1000,
        WeightUnderMinimum = 0b10000,
        ScaleOverloaded = 0b100000,
        PromError = 0b1000000,
        CalibrationError = 0b10000000
    }
}
