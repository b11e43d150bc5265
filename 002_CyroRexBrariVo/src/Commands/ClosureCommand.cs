/*
 * Sends a closure function request with no parameters and wraps the reply in a TotalsResponse, the
 * same response type SubtotalsCommand uses.
 */
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	internal sealed class ClosureCommand
		: BaseFunctionRequestCommand<TotalsResponse>
	{
		public ClosureCommand() : base(TransactionType.Closure)
		{
		}

		protected override void BindParams(RequestPacketBuilder builder)
		{
		}

		public override TotalsResponse ProcessResponse(ResponsePacket response)
			=> new TotalsResponse(response);
	}
}
