namespace CyroRex.PosTerminal.Prtc02.Models
{
	/// <summary>
	/// Represents a set of data field identifiers.
	/// </summary>
	public enum PacketDataFieldIdentifier
	{
		/// <summary>
		/// Transaction amount.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		Amount = 'C',

		/// <summary>
		/// Meal amount.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		MealAmount = 'M',

		/// <summary>
		/// Cashback amount.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		CashBackAmount = 'c',

		/// <summary>
		/// Authorization code - transactionID.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		AuthorizationCode = 'A',

		/// <summary>
		/// Loyalty account ID.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		LoyaltyAccount = 'a',

		/// <summary>
		/// Customer ID.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		CustomerId = 'N',

		/// <summary>
		/// Timeout.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		Timeout = 'T',

		/// <summary>
		/// Date/time - unix time stamp = seconds from 1970.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		TimeStamp = 't',

		/// <summary>
		/// Reference number.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		VariableSymbol = 'S',

		/// <summary>
		/// Electronic code.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		ElectronicCode = 'E',

		/// <summary>
		/// Loyalty account balance.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		LoyaltyAccountBalance = 'J',

		/// <summary>
		/// Print.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		Print = 'P',

		/// <summary>
		/// Display.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		Display = 'D',

		/// <summary>
		/// Card scheme identifier.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		CardBrand = 'b',

		/// <summary>
		/// Signature.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		Signature = 's',

		/// <summary>
		/// PIN was entered.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		PinEntered = 'p',

		/// <summary>
		/// Print type.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		PrintType = 'x',

		/// <summary>
		/// Force printing of a document even if no text is included.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		ForcePrint = 'f',

		/// <summary>
		/// Response code.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		ResponseCode = 'R',

		/// <summary>
		/// Details.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		Details = 'd',

		/// <summary>
		/// Transaction ID.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		TransactionId = 'F',

		/// <summary>
		/// Response message.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		ResponseMessage = 'm',

		/// <summary>
		/// Task ID.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		TaskId = 'I',

		/// <summary>
		/// Overall result.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		OverallResult = 'r',

		/// <summary>
		/// Card type and possible services.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		CardType = 'O',

		/// <summary>
		/// Card interface.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		CardInterface = 'k',

		/// <summary>
		/// Terminal totals.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		TerminalTotals = 'n',

		/// <summary>
		/// Host totals.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		HostTotals = 'h',

		/// <summary>
		/// Input device.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		InputDevice = 'Z',

		/// <summary>
		/// Additional input parameters needed to resume suspended task.
		/// See <see cref="Details"/> for description
		/// of sub-data format.	
		/// Syntax: `A=%s;B=%s`;<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Request.
		/// </summary>
		ComposedField = 'X',

		/// <summary>
		/// Arbitrary parameters available for different services.
		/// Allows to be empty.<br/>
		/// Requiredness: О;<br/>
		/// Allowed direction: Both.
		/// </summary>
		Values = 'V',

		/// <summary>
		/// Cheque issuer.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		ChequeIssuer = 'K',

		/// <summary>
		/// Original task Id to continue with suspended task.
		/// Required for tasks: `Stornopay` and `FinishPartial`.<br/>
		/// Requiredness: C;<br/>
		/// Allowed direction: Request.
		/// </summary>
		OriginalTaskId = 'i',

		/// <summary>
		/// Bank Id number from the card minuse last 2+1 zeroes.<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		BankIdentificationNumber = 'B',

		/// <summary>
		/// Original host id required to match original task. <br/>
		/// Requiredness: C;<br/>
		/// Allowed direction: Request.
		/// </summary>
		OriginalTerminalId = 'G',

		/// <summary>
		/// Cheque prefund with cash. The cheque will be issued by POS<br/>
		/// Requiredness: O;<br/>
		/// Allowed direction: Both.
		/// </summary>
		ChequeByCash = 'e',
	}
}
