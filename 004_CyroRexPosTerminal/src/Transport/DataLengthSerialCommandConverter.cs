/*
 * Builds outgoing frames with a four-digit decimal byte length of the optional-field block placed
 * between the fixed parameters and that block. Parsing comes unchanged from
 * SerialCommandConverter, and the inherited checksum also covers the length digits.
 */
using CyroRex.PosTerminal.Extensions;
using CyroRex.PosTerminal.Helpers;
using CyroRex.PosTerminal.Models;
using System.Collections.Generic;
using System.Text;

namespace CyroRex.PosTerminal.Transport
{
    public class DataLengthSerialCommandConverter<TMessage> : SerialCommandConverter<TMessage>
        where TMessage : Message, new()
    {
        protected override ByteArray ComposeCommand(ByteArray fixedParamsArray, ByteArray optionalParamsArray)
        {
            var byteArray = new ByteArray(encoding);

            var paramsArray = fixedParamsArray.GetBytes();
            var paramsLength = optionalParamsArray.GetBytes().Length;

            // Counts bytes, not fields: a 12-byte optional block becomes "0012". D4 sets only a
            // minimum width, so 10000 bytes would give five digits.
            var paramsLengthString = paramsLength.ToString("D4");

            byteArray.Add(CommandStart);
            byteArray.AddRange(paramsArray);
            byteArray.Add(paramsLengthString);
            byteArray.AddRange(optionalParamsArray.GetBytes());
            byteArray.Add(CommandEnd);

            return byteArray;
        }
    }
}
