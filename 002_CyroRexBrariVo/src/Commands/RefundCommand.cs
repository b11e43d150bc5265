/*
 * Refund request with a required amount and an optional variable symbol, built through the shared
 * function-request path and answered by a RefundResponse.
 */
using System;
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	internal sealed class RefundCommand
		: BaseFunctionRequestCommand<RefundResponse>
	{
		private readonly Int32 amount;
		private readonly Int32? variableSymbol;

		public RefundCommand(Int32 amount,
			Int32? variableSymbol = null)
			: base(TransactionType.Refund)
		{
			this.amount = amount;
			this.variableSymbol = variableSymbol;
		}

		protected override void BindParams(RequestPacketBuilder builder)
		{
			// Amount is always bound; variableSymbol goes through SetParameterIfNotNull, so a null
			// value is left to that method.
			builder
				.SetParameter(FunctionRequestParameter.Amount, amount)
				.SetParameterIfNotNull(FunctionRequestParameter.VariableSymbol, variableSymbol);
		}

		public override RefundResponse ProcessResponse(ResponsePacket response)
			=> new RefundResponse(response);
	}
}
