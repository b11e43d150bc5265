/*
 * Builds a DataResponse packet that carries the transaction type and one text value under the 'V'
 * parameter. Unlike the function-request commands, it derives from the non-generic CommandBase.
 */
using CyroRex.BrariVo.Models;
using CyroRex.BrariVo.Transport;
using System;

namespace CyroRex.BrariVo.Commands
{
	internal sealed class DataResponseCommand
		: CommandBase
	{
		private enum DataResponseCommandParameters
		{
			Values = 'V'
		}

		private readonly String value;
		private readonly TransactionType transactionType;

		public DataResponseCommand(TransactionType transactionType, String value)
		{
			if (String.IsNullOrWhiteSpace(value))
				throw new ArgumentException("'value' cannot be null or whitespace.", nameof(value));

			this.value = value;
			this.transactionType = transactionType ?? throw new ArgumentNullException(nameof(transactionType));
		}

		/// <summary>
		/// Sends a single escape character (0x1B) as the value. It passes the constructor's
		/// whitespace check because it is a control character, not white space.
		/// </summary>
		public static DataResponseCommand CreateCanceled(TransactionType transactionType)
		{
			return new DataResponseCommand(transactionType, "\x1B");
		}

		public override RequestPacket GetRequestPacket(RequestPacketBuilder builder)
		{
			return builder
				.SetCommandId(RequestCommandId.DataResponse)
				.SetTransactionType(transactionType)
				.SetParameter(DataResponseCommandParameters.Values, value)
				.Build();
		}
	}
}
