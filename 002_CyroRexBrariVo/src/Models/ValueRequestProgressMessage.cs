/*
 * Wraps a terminal packet that offers a fixed set of numeric options and waits for one to be
 * chosen. The allowed ids come from the 'V' field as a semicolon-separated list. SetResponse(int)
 * checks the choice against them and completes the base request's task with a
 * ValueResponseCommand, and Cancel completes it with a canceled one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroRex.BrariVo.Commands;

namespace CyroRex.BrariVo.Models
{
    public sealed class ValueRequestProgressMessage : RequestProgressMessage
    {
        private enum ValueRequestPacketDataKey
        {
            DisplayMessage = 'S',
            Print = 'P',
            Values = 'V',
            TimeoutInSeconds = 'T',
            PrintType = 'x',
            PrintImmediately = 'i',
        }

        internal ValueRequestProgressMessage(ResponsePacket response, TimeSpan defaultResponseTimeout)
            : base(response, defaultResponseTimeout)
        {
        }

        public override string DisplayMessage => Response.GetStringValue(ValueRequestPacketDataKey.DisplayMessage);

        public override PrintText PrintData => PrintText.FromMultilineStringOrNull(Response.GetStringValueOrNull(ValueRequestPacketDataKey.Print));

        public IReadOnlyCollection<int> GetOptionIds()
        {
            // "1;2;5" yields [1, 2, 5]; an empty entry, such as one left by a trailing semicolon,
            // makes int.Parse throw FormatException.
            return Response.GetStringValue(ValueRequestPacketDataKey.Values)
                           .Split(';')
                           .Select(i => int.Parse(i))
                           .ToList();
        }

        /// <summary>
        /// The base constructor reads this to choose the terminal's timeout when it is positive,
        /// and the default timeout otherwise.
        /// </summary>
        public override int TimeoutInSeconds => Response.GetIntValue(ValueRequestPacketDataKey.TimeoutInSeconds);

        public override bool? PrintImmediately => Response.GetBooleanValueOrNull(ValueRequestPacketDataKey.PrintImmediately);

        public override PrintType? PrintType => Response.GetIntValueOrNull(ValueRequestPacketDataKey.PrintType) is int i
                ? (PrintType?)i
                : null;

        public void SetResponse(int response)
        {
            // The options are parsed again on each call. An unlisted value throws before the task
            // is touched, so the request stays open for another answer.
            var options = GetOptionIds();
            if (!options.Contains(response))
            {
                throw new ArgumentOutOfRangeException(nameof(response), $"Response value {response} is not included in expected options: {string.Join(",", options)}");
            }

            var valueResponseCommand = new ValueResponseCommand(TransactionType, response);
            SetResponse(valueResponseCommand);
        }

        public override void Cancel()
        {
            var dataResponseCommand = ValueResponseCommand.CreateCanceled(TransactionType);
            SetResponse(dataResponseCommand);
        }
    }
}
