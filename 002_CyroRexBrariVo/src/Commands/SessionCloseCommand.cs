using System;
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	/// <summary>
	/// Closes a session, telling the terminal the response code of its last command.
	/// </summary>
	internal sealed class SessionCloseCommand
		: CommandBase
	{
		private enum SessionCloseCommandParameters
		{
			ResponseCode = 'R'
		}

		private readonly ResponseCode responseCode;

		public SessionCloseCommand(ResponseCode responseCode)
		{
			this.responseCode = responseCode ?? throw new ArgumentNullException(nameof(responseCode));
		}

		public override RequestPacket GetRequestPacket(RequestPacketBuilder builder)
		{
			return builder
				.SetCommandId(RequestCommandId.SessionClose)
				.SetParameter(SessionCloseCommandParameters.ResponseCode, (String)responseCode)
				.Build();
		}
	}
}
