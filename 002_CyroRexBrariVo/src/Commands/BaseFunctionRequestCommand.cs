/*
 * Base for commands that send a function request. The sealed GetRequestPacket writes the
 * FunctionRequest command id and the transaction type given at construction, then calls the
 * derived class's BindParams to add its parameters, and then builds the packet. Each derived
 * command picks its transaction type through the base constructor and its response type through
 * TResponse, which ProcessResponse returns.
 */
using System;
using CyroRex.BrariVo.Models;
using CyroRex.BrariVo.Transport;

namespace CyroRex.BrariVo.Commands
{
	internal abstract class BaseFunctionRequestCommand<TResponse>
		: CommandBase<TResponse>
		where TResponse : FunctionCommandResult
	{
		private readonly TransactionType transactionType;

		/// <summary>
		/// Each member's integer value is its char code, so Amount is 66 ('B'). Upper- and
		/// lower-case letters are different keys, as with BillNo 'A' and Account 'a'.
		/// </summary>
		protected enum FunctionRequestParameter
		{
			Amount = 'B',
			AmountCashback = 'C',
			AmountMeal = 'D',
			CustomerId = 'N',
			AuthorizationApprovalCode = 'F',
			TimeoutInSeconds = 'T',
			ProtocolVersion = 'W',
			EAN = 'E',
			GroupId = 'R',
			Account = 'a',
			BillNo = 'A',
			LoyaltyId = 'L',
			VariableSymbol = 'o',
			Total = 'Z',
			DKP = 'G',
			Timestamp = 't',
			IdTranansaction = 'I',
			FuelCardHolder = 'b',
			FuelArticle = 'h',
			CurrencyCode = 'K',
			Language = 'l',
			PreauthorizationId = 'Y',
			ReceiptInfo = 'U',
			ReceiptItems = 'w',
			SequenceNumber = 'j',
			LastSequenceItemIndicator = 'e',
			PrintMethod = '3',
			LocalizationData = '1',
			PrivateKey = 'k',
			PublicKey = 'q',
			IdentificationData = 'z',
			ConfirmationPrintTemplate = '2',
			CustomerEmailAddress = 'M',
			ReceiptAdditionalInfo = 'u',
			Print = 'P',
		}

		public BaseFunctionRequestCommand(TransactionType transactionType)
		{
			this.transactionType = transactionType ?? throw new ArgumentNullException(nameof(transactionType));
		}

		public override sealed RequestPacket GetRequestPacket(RequestPacketBuilder builder)
		{
			if (builder == null)
				throw new ArgumentNullException(nameof(builder));

			builder
				.SetCommandId(RequestCommandId.FunctionRequest)
				.SetTransactionType(transactionType);

			BindParams(builder);

			return builder.Build();
		}

		protected abstract void BindParams(RequestPacketBuilder builder);
	}
}
