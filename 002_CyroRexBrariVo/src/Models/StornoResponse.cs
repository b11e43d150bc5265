/*
 * Read-only view of a storno reply that reads each property from the wrapped response packet on
 * every access. It exposes the same amount, print, approval code, message, customer and card
 * fields as a refund reply, but not the payment card type, vendor or signature flag.
 */
using System;

namespace CyroRex.BrariVo.Models
{
	public sealed class StornoResponse
		: FunctionCommandResult
	{
		internal StornoResponse(ResponsePacket response) : base(response)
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

		public Boolean? PrintImmediately
			=> Response.GetBooleanValueOrNull(FunctionResponseParameter.PrintImmediately, "1", "0");

		/// <summary>
		/// A missing print type becomes null. A present number is cast without checking that it is
		/// a defined PrintType, and CardType is read the same way.
		/// </summary>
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
