/*
 * Exposes the fields of a line connection test reply, read by data field identifier from the
 * response packet; only Text is required, and the other properties return null when their field is
 * absent.
 */
namespace CyroRex.BrariVo.Models
{
    public sealed class LineConnectionTestResponse : FunctionCommandResult
    {
        internal LineConnectionTestResponse(ResponsePacket responseMessage)
            : base(responseMessage)
        {
        }

        public PrintText PrintData => PrintText
            .FromMultilineStringOrNull(Response.GetStringValueOrNull(FunctionResponseParameter.Print));

        public string DisplayMessage => Response.GetStringValueOrNull(FunctionResponseParameter.DisplayMessage);

        public string Text => Response.GetStringValue(FunctionResponseParameter.Text);

        /// <summary>
        /// A field value of "1" gives true and "0" gives false; any other present value throws
        /// InvalidOperationException.
        /// </summary>
        public bool? PrintImmediately => Response.GetBooleanValueOrNull(FunctionResponseParameter.PrintImmediately, "1", "0");

        public PrintType? PrintType
        {
            get
            {
                var printTypeValue = Response.GetIntValueOrNull(FunctionResponseParameter.PrintType);
                // Any parsed number is cast to PrintType as is, so a number with no named member
                // passes through unchanged.
                return printTypeValue is int notNullValue ? (PrintType?)notNullValue : null;
            }
        }
    }
}
