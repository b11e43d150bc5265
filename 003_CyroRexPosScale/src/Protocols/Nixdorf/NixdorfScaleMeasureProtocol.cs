/*
 * Implements a request–response protocol with no handshake: the command is STX, 'W', ETX, and the
 * reply is a 25-byte frame polled through IsResponseComplete. Once the frame markers and the
 * echoed 'W' match, the XOR checksum is verified, then weight, unit and a run of binary flag
 * characters are decoded into NixdorfScaleMeasureResult.
 */
using CyroRex.PosScale.Extensions;
using CyroRex.PosScale.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Linq;
using CyroRex.PosScale.Abstraction;

namespace CyroRex.PosScale.Protocols.Nixdorf
{
    internal sealed class NixdorfScaleMeasureProtocol : IMeasureProtocol<NixdorfScaleMeasureResult>
    {
        private const byte MessageStart = 0x02;
        private const byte MessageEnd = 0x03;
        private const byte MeasureCommandId = 0x57;
        private const byte ResponseCommandLength = 25;
        /// <summary>
        /// Built once and copied on each GetMeasureCommand call, so callers cannot alter the stored
        /// command.
        /// </summary>
        private readonly byte[] measureCommand;

        public NixdorfScaleMeasureProtocol()
        {
            measureCommand = new byte[]
            {
                MessageStart,
                MeasureCommandId,
                MessageEnd
            };
        }

        public void InitiateConnectionCheck(SerialPort serialPort)
        {
            // No connection check for this scale
        }

        public byte[] GetMeasureCommand() => measureCommand.ToArray();

        public bool IsResponseComplete(IReadOnlyList<byte> data, out NixdorfScaleMeasureResult result)
        {
            result = null;

            if (data is null)
            {
                return false;
            }

            // Frame layout: STX, 'W' or 'w', seven weight chars, two unit chars, twelve flag
            // chars, checksum, ETX; anything else keeps ScaleBase reading.
            bool isMeasureResult = data.Count == ResponseCommandLength && data[0] == MessageStart && data[24] == MessageEnd &&
                char.ToUpperInvariant((char)data[1]) == 'W';

            if (!isMeasureResult)
            {
                return false;
            }

            // Checksum spans indexes 1 through 22, the command char to the last flag, and is
            // compared with byte 23.
            byte expectedChecksum = ChecksumHelper.CalculateXorChecksum(data, 1, 22);
            byte actualChecksum = data[23];

            if (expectedChecksum != actualChecksum)
            {
                throw new InvalidOperationException($"Invalid checksum. Expected value: {expectedChecksum}, recevied value: {actualChecksum}.");
            }

            string rawResult = Encoding.UTF8.GetString(data.ToArray());

            // A comma in the weight field is read as a decimal point, so "  1,250" gives 1.25.
            decimal weight = rawResult.Substring(2, 7).ParseToDecimal(NumberStyles.Number);
            string unit = rawResult.Substring(9, 2);
            // The flag chars are reversed so the first received char becomes the lowest bit;
            // received "001000000000" reverses to "000000000100", which is 4, WeightIsBelowZero.
            string flags = new string(rawResult.Substring(11, 12).Reverse().ToArray());

            if (flags.Any(c => c != '0' && c != '1'))
            {
                throw new InvalidOperationException($"Invald flags received. Only '0' or '1' expected. Value received: '{flags}'.");
            }

            var resultFlags = (NixdorfScaleMeasureResultFlags)Convert.ToInt32(flags, 2);

            result = new NixdorfScaleMeasureResult(weight, unit, resultFlags);

            return true;
        }
    }
}
