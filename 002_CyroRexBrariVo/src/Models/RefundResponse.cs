/*
 * Read-only view of a refund reply. Every property reads its value from the wrapped response
 * packet on each access rather than storing it. Text uses GetStringValue while the other strings
 * use the OrNull readers, and the enum properties turn a missing number into null before casting.
 */
using System;

namespace CyroRex.BrariVo.Models
{
	public sealed class RefundResponse
		: FunctionCommandResult
	{
		internal RefundResponse(ResponsePacket responseMessage)
			: base(responseMessage)
		{
		}

		public Int32? Amount
			=> Response.GetIntValueOrNull(FunctionResponseParameter.Amount);

		public PrintText PrintData
			=> PrintText.FromMultilineStringOrNull(Response.GetStringValueOrNull(FunctionResponseParameter.Print));

		public String AuthorizationApprovalCode
			=> Response.GetStringValueOrNull(FunctionResponseParameter.AuthorizationApprovalCode);

		public String DisplayMessage
			=> Response.GetStringValueOrNull(FunctionResponseParameter.DisplayMessage);

		public String CustomerId
			=> Response.GetStringValueOrNull(FunctionResponseParameter.CustomerId);

		public String Text
			=> Response.GetStringValue(FunctionResponseParameter.Text);

		/// <summary>
		/// The cast does not check the number against PaymentCardType's members, so an unknown code
		/// comes back as an unnamed enum value; PrintType and CardType below work the same way.
		/// </summary>
		public PaymentCardType? PaymentCardType
		{
			get
			{
				var paymentCardType = Response.GetIntValueOrNull(FunctionResponseParameter.PaymentCardType);

				if (paymentCardType == null)
					return null;

				return (PaymentCardType)paymentCardType;
			}
		}

		public Boolean? IsSignatureRequired
			=> Response.GetBooleanValueOrNull(FunctionResponseParameter.SignatureRequired, "1", "0");

		public Boolean? PrintImmediately
			=> Response.GetBooleanValueOrNull(FunctionResponseParameter.PrintImmediately, "1", "0");

		public PrintType? PrintType
		{
			get
			{
				var paymentType = Response.GetIntValueOrNull(FunctionResponseParameter.PrintType);

				if (paymentType == null)
					return null;

				return (PrintType)paymentType;
			}
		}

		public String PaymentCardVendor
			=> Response.GetStringValueOrNull(FunctionResponseParameter.PaymentCardVendor);

		public CardType? CardType
		{
			get
			{
				var cardType = Response.GetIntValueOrNull(FunctionResponseParameter.CardType);

				if (cardType == null)
					return null;

				return (CardType)cardType;
			}
		}
	}
}
