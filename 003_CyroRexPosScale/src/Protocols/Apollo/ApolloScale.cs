/*
 * Exposes a strongly typed Measure for one scale format by binding a single protocol instance to
 * ScaleBase.
 */
using Microsoft.Extensions.Logging;
using CyroRex.PosScale.Abstraction;
using System.IO.Ports;
using System.Threading;

namespace CyroRex.PosScale.Protocols.Apollo
{
    public sealed class ApolloScale : ScaleBase
    {
        private readonly ApolloScaleMeasureProtocol protocol;

        public ApolloScale(ILoggerFactory loggerFactory, SerialPort serialPort)
            : this(loggerFactory, serialPort, new ApolloScaleOptions())
        {
        }

        /// <summary>
        /// The protocol takes its handshake timeout and checksum setting from options once, at
        /// construction.
        /// </summary>
        public ApolloScale(ILoggerFactory loggerFactory, SerialPort serialPort, ApolloScaleOptions options)
            : base(loggerFactory, serialPort)
        {
            protocol = new ApolloScaleMeasureProtocol(loggerFactory, options);
        }

        /// <summary>
        /// Delegates to the generic ScaleBase.Measure with this instance's protocol.
        /// </summary>
        public ApolloScaleMeasureResult Measure(CancellationToken cancellationToken) =>
            Measure(protocol, cancellationToken);
    }
}
