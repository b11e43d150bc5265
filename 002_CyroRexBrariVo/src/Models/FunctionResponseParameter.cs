namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Each member's value is the one-character identifier of a field in a function response.
    /// Fields that a request or a progress message also carries keep its character; the others
    /// are set here once.
    /// </summary>
    public enum FunctionResponseParameter
    {
        Amount = 'B',
        AmountCashback = 'C',
        AuthorizationApprovalCode = 'F',
        CustomerId = 'N',
        Print = 'P',
        DisplayMessage = 'S',
        PrintType = 'x',
        PrintImmediately = 'i',
        Text = 'H',
        PaymentCardType = 'c',
        SignatureRequired = 's',
        PaymentCardVendor = 'v',
        CardType = 'y',
        TotalsServer = 'O',
        TotalsPos = 'Q',
    }
}
