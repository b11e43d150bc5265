/*
 * Sale request that carries an amount plus an optional cashback, meal amount and variable symbol,
 * and is answered by a PaymentResponse.
 */
using System;
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Commands
{
	internal sealed class PaymentCommand
		: BaseFunctionRequestCommand<PaymentResponse>
	{
		private readonly Int32 amount;
		private readonly Int32? amountCashBack;
		private readonly Int32? amountMeal;
		private readonly Int32? variableSymbol;

		public PaymentCommand(Int32 amount,
			Int32? amountCashBack = null,
			Int32? amountMeal = null,
			Int32? variableSymbol = null)
			: base(TransactionType.Sale)
		{
			this.amount = amount;
			this.amountCashBack = amountCashBack;
			this.amountMeal = amountMeal;
			this.variableSymbol = variableSymbol;

			// This check runs after the fields are set. The meal part may equal the total but not
			// exceed it, so amount 500 with meal 500 passes and meal 501 throws. A null meal
			// amount skips the check.
			if (amountMeal != null && amountMeal > amount)
				throw new ArgumentException("Meal amount can not be higher than total transaction amount.", nameof(amountMeal));
		}

		protected override void BindParams(RequestPacketBuilder builder)
		{
			// Amount is always bound; the three nullable values go through SetParameterIfNotNull
			// instead.
			builder
				.SetParameter(FunctionRequestParameter.Amount, amount)
				.SetParameterIfNotNull(FunctionRequestParameter.AmountCashback, amountCashBack)
				.SetParameterIfNotNull(FunctionRequestParameter.AmountMeal, amountMeal)
				.SetParameterIfNotNull(FunctionRequestParameter.VariableSymbol, variableSymbol);
		}

		public override PaymentResponse ProcessResponse(ResponsePacket response)
			=> new PaymentResponse(response);
	}
}
