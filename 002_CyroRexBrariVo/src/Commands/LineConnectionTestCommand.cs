/*
 * Line connection test: no parameters are bound, so the packet holds only the command id and
 * transaction type, and the reply becomes a LineConnectionTestResponse.
 */
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	internal sealed class LineConnectionTestCommand
		: BaseFunctionRequestCommand<LineConnectionTestResponse>
	{
		public LineConnectionTestCommand() : base(TransactionType.LineConnectionTest)
		{
		}

		protected override void BindParams(RequestPacketBuilder builder)
		{
		}

		public override LineConnectionTestResponse ProcessResponse(ResponsePacket response)
			=> new LineConnectionTestResponse(response);
	}
}
