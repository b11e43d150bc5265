/*
 * Implements the request–response exchange for one scale format. A handshake byte is sent and
 * exactly one reply byte must arrive within ConnectionCheckTimeout, then a single command byte
 * requests a reading. IsResponseComplete is polled by ScaleBase with the growing receive buffer
 * and returns false until a correctly framed 15-byte response is present, then optionally checks
 * its XOR checksum and decodes stability, sign, weight and unit into ApolloScaleMeasureResult.
 */
using Microsoft.Extensions.Logging;
using CyroRex.PosScale.Abstraction;
using CyroRex.PosScale.Extensions;
using CyroRex.PosScale.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace CyroRex.PosScale.Protocols.Apollo
{
    internal sealed class ApolloScaleMeasureProtocol : IMeasureProtocol<ApolloScaleMeasureResult>
    {
        private readonly ILogger logger;

        private const byte ConnectionCheckRequest = 0x05;
        private const byte ConnectionCheckAccepted = 0x06;
        private const byte CommandRejected = 0x15;
        private const byte CommandMeasure = 0x11;

        /// <summary>
        /// Frame layout: 0x01, 0x02, stability char, weight kind char, six weight chars, two unit
        /// chars, XOR checksum, 0x03, 0x04.
        /// </summary>
        private const int ResponseLength = 15;
        private const byte StartOfHeading = 0x01;
        private const byte StartOfText = 0x02;
        private const byte EndOfText = 0x03;
        private const byte EndOfTransmission = 0x04;

        public ApolloScaleMeasureProtocol(ILoggerFactory loggerFactory, ApolloScaleOptions options)
        {
            if (loggerFactory is null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            if (options is null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            logger = loggerFactory.CreateLogger<ApolloScaleMeasureProtocol>();
            ConnectionCheckTimeout = options.ConnectionCheckTimeout;
            VerifyChecksum = options.VerifyChecksum;
        }

        public TimeSpan ConnectionCheckTimeout { get; }

        public bool VerifyChecksum { get; }

        public void InitiateConnectionCheck(SerialPort serialPort)
        {
            if (serialPort is null)
            {
                throw new ArgumentNullException(nameof(serialPort));
            }

            serialPort.WriteByte(ConnectionCheckRequest);

            // When no byte arrives within the timeout, SerialPort.ReadByte throws TimeoutException
            // and the measurement ends there.
            byte connectionCheckResponse = serialPort.ReadByte(ConnectionCheckTimeout);

            switch (connectionCheckResponse)
            {
                case ConnectionCheckAccepted:
                    break;

                case CommandRejected:
                    throw new InvalidOperationException("Scale device rejects connection check.");

                default:
                    throw new InvalidOperationException($"Unknown scale device response to connection check. Expected <ACK> or <NAK>, received {connectionCheckResponse}.");
            }
        }

        public byte[] GetMeasureCommand()
        {
            return new byte[] { CommandMeasure };
        }

        /// <summary>
        /// Returning false tells ScaleBase to keep reading; exceptions end the measurement.
        /// </summary>
        public bool IsResponseComplete(IReadOnlyList<byte> data, out ApolloScaleMeasureResult result)
        {
            result = null;

            if (data is null)
            {
                return false;
            }

            // A lone 0x15 is the device refusing the measure command and is reported as an error
            // instead of waiting for more bytes.
            if (data.Count == 1 && data[0] == CommandRejected)
            {
                throw new InvalidOperationException("No product to measure detected by scale.");
            }

            // Any buffer that is not exactly 15 bytes with the frame markers in place is treated
            // as incomplete.
            if (data.Count != ResponseLength || data[0] != StartOfHeading || data[1] != StartOfText ||
                data[13] != EndOfText || data[14] != EndOfTransmission)
            {
                return false;
            }

            if (VerifyChecksum)
            {
                // The checksum covers the ten bytes from index 2 through 11, that is stability,
                // kind, weight and unit, and is compared with byte 12.
                byte expectedChecksum = ChecksumHelper.CalculateXorChecksum(data, 2, 10);
                byte actualChecksum = data[12];

                if (expectedChecksum != actualChecksum)
                {
                    logger.LogError("Invalid checksum. Expected checksum: {expectedChecksum}, actual checksum: {actualChecksum}. Data received: {data}", expectedChecksum, actualChecksum, data);

                    throw new InvalidOperationException("Invalid checksum.");
                }
            }

            string rawResult = Encoding.UTF8.GetString(data.ToArray());

            // The char is cast straight to the enum, so a byte other than 'S' or 'U' gives an
            // unnamed value and IsStable is false.
            var stabilityStatus = (ApolloScaleMeasureStabilityStatus)rawResult[2];

            var weightKind = (ApolloScaleMeasureWeightKind)rawResult[3];
            decimal? weight = default;
            string unit = default;

            // For the Invalid kind, Weight and Unit stay null.
            if (weightKind != ApolloScaleMeasureWeightKind.Invalid)
            {
                // Leading spaces and a decimal point are allowed, so a field such as " 1.250"
                // parses.
                weight = decimal.Parse(rawResult.Substring(4, 6), NumberStyles.AllowLeadingWhite | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);

                // The weight field carries no sign; the '-' kind negates it, so " 1.250" with '-'
                // yields -1.250.
                if (weightKind == ApolloScaleMeasureWeightKind.ValidNegative)
                {
                    weight = weight * -1;
                }

                unit = rawResult.Substring(10, 2);
            }

            result = new ApolloScaleMeasureResult(weightKind, stabilityStatus, weight, unit);

            return true;
        }
    }
}
