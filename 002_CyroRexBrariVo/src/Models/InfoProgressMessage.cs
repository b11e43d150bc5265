/*
 * Exposes an informational progress packet whose fields are all optional: each getter returns null
 * when its key is missing, and TimeoutInSeconds falls back to 0. Unlike the request messages, it
 * sets up no response task or timer.
 */
namespace CyroRex.BrariVo.Models
{
    public sealed class InfoProgressMessage : ProgressMessage
    {
        private enum InfoPacketDataKey
        {
            Print = 'P',
            PrintType = 'x',
            PrintImmediately = 'i',
            TimeoutInSeconds = 'T',
            DisplayMessage = 'S',
        }

        internal InfoProgressMessage(ResponsePacket response)
            : base(response)
        {
        }

        public override PrintText PrintData => PrintText.FromMultilineStringOrNull(Response.GetStringValueOrNull(InfoPacketDataKey.Print));

        /// <summary>
        /// The number is cast to PrintType without a range check, so the enum value mirrors
        /// whatever the packet sent.
        /// </summary>
        public override PrintType? PrintType => Response.GetIntValueOrNull(InfoPacketDataKey.PrintType) is int i
                ? (PrintType?)i
                : null;

        public override bool? PrintImmediately => Response.GetBooleanValueOrNull(InfoPacketDataKey.PrintImmediately);

        public override int TimeoutInSeconds => Response.GetIntValueOrNull(InfoPacketDataKey.TimeoutInSeconds) ?? 0;

        public override string DisplayMessage => Response.GetStringValueOrNull(InfoPacketDataKey.DisplayMessage);
    }
}
