/*
 * Wraps a terminal packet that asks the caller for free-form data, and answers it by completing
 * the base request's pending task with a DataResponseCommand. Each property reads the packet again
 * on every access, using the character codes of a private enum as keys. The base timer cancels the
 * task if neither SetResponse(string) nor Cancel is called in time.
 */
using System;
using CyroRex.BrariVo.Commands;

namespace CyroRex.BrariVo.Models
{
    public sealed class DataRequestProgressMessage : RequestProgressMessage
    {
        private enum DataRequestPacketDataKey
        {
            DisplayMessage = 'S',
            Device = 'D',
            TimeoutInSeconds = 'T',
            Print = 'P',
            PrintType = 'x',
            PrintImmediately = 'i'
        }

        internal DataRequestProgressMessage(ResponsePacket response, TimeSpan defaultResponseTimeout)
            : base(response, defaultResponseTimeout)
        {
        }

        public override string DisplayMessage => Response.GetStringValue(DataRequestPacketDataKey.DisplayMessage);

        /// <summary>
        /// Enum.Parse accepts a member name or numeric text; a name that matches no ExternalDevice
        /// member throws ArgumentException.
        /// </summary>
        public ExternalDevice Device => (ExternalDevice)Enum.Parse(typeof(ExternalDevice), Response.GetStringValue(DataRequestPacketDataKey.Device));

        public override int TimeoutInSeconds => Response.GetIntValue(DataRequestPacketDataKey.TimeoutInSeconds);

        public override bool? PrintImmediately => Response.GetBooleanValueOrNull(DataRequestPacketDataKey.PrintImmediately);

        public override PrintType? PrintType => Response.GetIntValueOrNull(DataRequestPacketDataKey.PrintType) is int i
                ? (PrintType?)i
                : null;

        public override PrintText PrintData => PrintText.FromMultilineString(Response.GetStringValue(DataRequestPacketDataKey.Print));

        /// <summary>
        /// Only one of SetResponse or Cancel may succeed; a second call, or one after the timeout,
        /// is ignored by the base.
        /// </summary>
        public void SetResponse(string response)
        {
            var dataResponseCommand = new DataResponseCommand(TransactionType, response);
            SetResponse(dataResponseCommand);
        }

        public override void Cancel()
        {
            // Cancel answers with a canceled command, so the waiting task completes with a result
            // rather than in the canceled state that a timeout produces.
            var dataResponseCommand = DataResponseCommand.CreateCanceled(TransactionType);
            SetResponse(dataResponseCommand);
        }
    }
}
