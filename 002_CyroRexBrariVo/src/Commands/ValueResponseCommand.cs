using CyroRex.BrariVo.Models;
using System;
using System.Globalization;

namespace CyroRex.BrariVo.Commands
{
	/// <summary>
	/// Reply sent to the terminal when it asks to pick one of its options within a transaction.
	/// </summary>
	internal sealed class ValueResponseCommand
		: CommandBase
	{
		private enum ValueResponseCommandParameters
		{
			Values = 'V'
		}

		private readonly String value;
		private readonly TransactionType transactionType;

		public ValueResponseCommand(TransactionType transactionType, Int32 value)
			: this(transactionType, value.ToString(CultureInfo.InvariantCulture))
		{
		}

		private ValueResponseCommand(TransactionType transactionType, String value)
		{
			this.value = value;
			this.transactionType = transactionType ?? throw new ArgumentNullException(nameof(transactionType));
		}

		/// <summary>
		/// Sends the escape character 0x1B as the value to signal cancellation, as a data response
		/// does.
		/// </summary>
		public static ValueResponseCommand CreateCanceled(TransactionType transactionType)
		{
			return new ValueResponseCommand(transactionType, "\x1B");
		}

		public override RequestPacket GetRequestPacket(RequestPacketBuilder builder)
		{
			return builder
				.SetCommandId(RequestCommandId.ValueResponse)
				.SetTransactionType(transactionType)
				.SetParameter(ValueResponseCommandParameters.Values, value)
				.Build();
		}
	}
}
