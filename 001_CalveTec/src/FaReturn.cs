/*
 * Parses a return reply with the same field positions as the purchase parser: indexes 3 to 14
 * follow the base's UID and status, so fewer than 15 entries makes indexing throw.
 */
using System;
using System.Globalization;

namespace CalveTec
{
    public class FaReturn : FaBase
    {
        public FaReturn(string[] data) : base(data)
        {
            CardMaskPAN = data[3];
            AID = data[4];
            CardType = data[5];
            TerminalID = data[6];
            AuthCode = data[7];
            SeqNumber = data[8];
            VariableSymbol = data[9];
            // A null or empty timestamp leaves DateTime null; any other text must match the
            // 14-character pattern exactly, or parsing throws a FormatException.
            if (!string.IsNullOrEmpty(data[10]))
            {
                DateTime = System.DateTime.ParseExact(data[10], "yyyyMMddHHmmss",
                    CultureInfo.InvariantCulture);
            }
            PIN = data[11];
            SignatureCheck = data[12];
            ReasonNotAccepted = data[13];
            Message2 = data[14];
        }

        public string CardMaskPAN { get; set; }

        public string AID { get; set; }

        public string CardType { get; set; }

        public string TerminalID { get; set; }

        public string AuthCode { get; set; }

        public string SeqNumber { get; set; }

        public string VariableSymbol { get; set; }

        public DateTime? DateTime { get; set; }

        public string PIN { get; set; }

        public string SignatureCheck { get; set; }

        public string ReasonNotAccepted { get; set; }

        public string Message2 { get; set; }
    }
}
