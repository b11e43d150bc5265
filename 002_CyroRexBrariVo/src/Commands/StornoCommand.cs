/*
 * Storno request that carries an amount and an optional authorization approval code, and is
 * answered by a StornoResponse.
 */
using System;
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	internal sealed class StornoCommand
		: BaseFunctionRequestCommand<StornoResponse>
	{
		private readonly Int32 amount;
		private readonly String authorizationApprovalCode;

		public StornoCommand(Int32 amount, String authorizationApprovalCode = null)
			: base(TransactionType.Storno)
		{
			this.amount = amount;
			this.authorizationApprovalCode = authorizationApprovalCode;
		}

		protected override void BindParams(RequestPacketBuilder builder)
		{
			// Amount is always bound; the approval code, which is null by default, goes through
			// SetParameterIfNotNull.
			builder
				.SetParameter(FunctionRequestParameter.Amount, amount)
				.SetParameterIfNotNull(FunctionRequestParameter.AuthorizationApprovalCode, authorizationApprovalCode);
		}

		public override StornoResponse ProcessResponse(ResponsePacket response)
			=> new StornoResponse(response);
	}
}
