/*
 * Tunes the handshake wait and whether the frame checksum is checked.
 */
using System;

namespace CyroRex.PosScale.Protocols.Apollo
{
    public sealed class ApolloScaleOptions
    {
        public TimeSpan ConnectionCheckTimeout { get; set; } = TimeSpan.FromSeconds(0.5);
        public bool VerifyChecksum { get; set; } = true;
    }
}
