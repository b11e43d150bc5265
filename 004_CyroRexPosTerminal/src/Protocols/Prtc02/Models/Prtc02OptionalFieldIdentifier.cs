namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    /// <summary>
    /// Field identifier chars for this protocol, where case matters. For example 'C' is Amount and
    /// 'c' is CashBackAmount. Two members must not share a char.
    /// </summary>
    public enum Prtc02OptionalFieldIdentifier
    {
        /// <summary> mandatory if print requested, on input devices based on pan (eg.card,fidelity,service) 14 digit numeric CSV(amount*100) </summary>
        Amount = 'C',

        /// <summary> mandatory if print requested, if Meal Amount present 'Amount' shall include Meal Amount 14 digit numeric CSV(amount*100) </summary>
        MealAmount = 'M',

        /// <summary> 14 digit numeric CSV(amount*100) </summary>
        CashBackAmount = 'c',

        /// <summary> authorization code </summary>
        AuthorizationCode = 'A',

        /// <summary> loyalty account identifier </summary>
        LoyaltyAccount = 'a',

        /// <summary> customer identifier </summary>
        CustomerId = 'N',

        /// <summary> fixed up to 2 numeric characters for timeout in seconds, 
        /// if 0 none specified, if option field not present, timeout defined in POS terminal
        /// </summary>
        Timeout = 'T',

        /// <summary> timestamp (EN12778) </summary>
        TimeStamp = 't',

        /// <summary> variable symbol </summary>
        VariableSymbol = 'S',

        /// <summary> electronic code </summary>
        ElectronicCode = 'E',

        /// <summary> loyalty account balance </summary>
        LoyaltyAccountBalance = 'J',

        /// <summary> print T length text </summary>
        Print = 'P',

        /// <summary> Display T length text </summary>
        Display = 'D',

        /// <summary> card brand </summary>
        CardBrand = 'b',

        /// <summary> Signature. only '1' or '0' </summary>
        Signature = 's',

        /// <summary> PIN entered. only '1' or '0' T1 length indicator of pin entering </summary>
        PinEntered = 'p',

        /// <summary> X type of printout receipt </summary>
        PrintType = 'x',

        /// <summary> f flag to force print? </summary>
        ForcePrint = 'f',

        /// <summary> R response code </summary>
        ResponseCode = 'R',
        /// <summary>
        /// Details field. Lower-case 'd' is distinct from Display 'D'.
        /// </summary>
        Details = 'd',

        /// <summary> F terminal transaction ID </summary>
        TransactionId = 'F',

        /// <summary> m response message </summary>
        ResponseMessage = 'm',

        /// <summary> I task id </summary>
        TaskId = 'I',

        /// <summary> R return overall result of transaction </summary>
        OverallResult = 'r',

        /// <summary> O type of card (pay,meal/fleet,loyalty,topup) </summary>
        CardType = 'O',

        /// <summary> K interface of card (unknown,magstripe,chip,contactless ... 'Card Hash' if NETS) </summary>
        CardInterface = 'k',

        /// <summary> n terminal total calculation </summary>
        TerminalTotals = 'n',

        /// <summary> h host total calculation </summary>
        HostTotals = 'h',

        /// <summary> type of input device </summary>
        InputDevice = 'Z',

        /// <summary> structured field </summary>
        ComposedField = 'X',

        /// <summary> multipurpose parameter </summary>
        Values = 'V',

        /// <summary> K cheque issuer </summary>
        ChequeIssuer = 'K',

        /// <summary> i original task id </summary>
        OriginalTaskId = 'i',

        /// <summary> B bank id </summary>
        BankIdentificationNumber = 'B',

        /// <summary> g original terminal id </summary>
        OriginalTerminalId = 'G'
    }
}
