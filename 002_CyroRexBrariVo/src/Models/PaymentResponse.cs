/*
 * Presents the fields of a payment function response as typed read-only properties. Each property
 * reads the packet on every access using the shared FunctionResponseParameter keys, and most
 * return null when their key is absent. Numeric codes for card type, payment card type and print
 * type are cast straight to their enums.
 */
namespace CyroRex.BrariVo.Models
{
    public sealed class PaymentResponse : FunctionCommandResult
    {
        internal PaymentResponse(ResponsePacket responseMessage) : base(responseMessage)
        {
        }

        public int? Amount => Response.GetIntValueOrNull(FunctionResponseParameter.Amount);

        public int? AmountCashback => Response.GetIntValueOrNull(FunctionResponseParameter.AmountCashback);

        /// <summary>
        /// Print data stays null when the print key is absent; otherwise PrintText splits it into
        /// lines and parses each line's format codes.
        /// </summary>
        public PrintText PrintData => PrintText.FromMultilineStringOrNull(Response.GetStringValueOrNull(FunctionResponseParameter.Print));

        public string AuthorizationApprovalCode => Response.GetStringValueOrNull(FunctionResponseParameter.AuthorizationApprovalCode);

        public string DisplayMessage => Response.GetStringValueOrNull(FunctionResponseParameter.DisplayMessage);

        public string CustomerId => Response.GetStringValueOrNull(FunctionResponseParameter.CustomerId);

        /// <summary>
        /// Text is read with GetStringValue rather than the OrNull form used by the other string
        /// fields.
        /// </summary>
        public string Text => Response.GetStringValue(FunctionResponseParameter.Text);

        public PaymentCardType? PaymentCardType => Response.GetIntValueOrNull(FunctionResponseParameter.PaymentCardType) is int i
                ? (PaymentCardType?)i
                : null;

        public bool? IsSignatureRequired => Response.GetBooleanValueOrNull(FunctionResponseParameter.SignatureRequired);

        public bool? PrintImmediately => Response.GetBooleanValueOrNull(FunctionResponseParameter.PrintImmediately);

        public PrintType? PrintType => Response.GetIntValueOrNull(FunctionResponseParameter.PrintType) is int i
                ? (PrintType?)i
                : null;

        public string PaymentCardVendor => Response.GetStringValueOrNull(FunctionResponseParameter.PaymentCardVendor);

        public CardType? CardType => Response.GetIntValueOrNull(FunctionResponseParameter.CardType) is int i
                ? (CardType?)i
                : null;
    }
}
