/*
 * Subtotals function request with no parameters; its reply is read as a TotalsResponse, like
 * ClosureCommand's.
 */
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	internal sealed class SubtotalsCommand
		: BaseFunctionRequestCommand<TotalsResponse>
	{
		public SubtotalsCommand() : base(TransactionType.Subtotals)
		{
		}

		protected override void BindParams(RequestPacketBuilder builder)
		{
		}

		public override TotalsResponse ProcessResponse(ResponsePacket response)
			=> new TotalsResponse(response);
	}
}
