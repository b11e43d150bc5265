namespace CyroRex.PosTerminal.Dranonix
{
    /// <summary>
    /// Specifies the transaction requested from the terminal. It is the first parameter of a
    /// request packet and is sent as the member's number.
    /// </summary>
    public enum TransactionType
    {
        CardPayment = 1,
        CardMerchantReturn = 2,
        CashWithdrawal = 3,
        LastOperationCancellation = 4,
        SubTotals = 5,
        Closure = 6,
    }
}
