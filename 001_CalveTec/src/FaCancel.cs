using System;
using System.Globalization;

namespace CalveTec
{
    public class FaCancel : FaBase
    {
        /// <summary>
        /// Needs at least 11 fields; the base constructor reads indexes 1 and 2 first.
        /// </summary>
        public FaCancel(string[] data) : base(data)
        {
            UID = base.UID;
            Result = base.Result;
            TerminalID = data[3];
            OrigDate = data[4];
            OrigTerminalID = data[5];
            OrigSeqNumber = data[6];
            // The terminal sends a dot as the decimal separator, so the amount is parsed with the
            // invariant culture.
            Amount = decimal.Parse(data[7], CultureInfo.InvariantCulture);
            Message = data[8];
            // An empty date field leaves DateTime null; a non-empty one must be exactly 14 digits,
            // for example 20240131235959.
            if (!string.IsNullOrEmpty(data[9]))
            {
                DateTime = System.DateTime.ParseExact(data[9], "yyyyMMddHHmmss",
                    CultureInfo.InvariantCulture);
            }
            ReasonNotAccepted = data[10];
        }
        /// <summary>
        /// These hide the base UID and Result, which the base constructor fills; the constructor
        /// copies those values here.
        /// </summary>
        public string UID { get; set; }

        public CardInfoResultStatus Result { get; set; }

        public string TerminalID { get; set; }

        public string OrigDate { get; set; }

        public string OrigTerminalID { get; set; }

        public string OrigSeqNumber { get; set; }

        public decimal Amount { get; set; }

        public string Message { get; set; }

        public DateTime? DateTime { get; set; }

        public string ReasonNotAccepted { get; set; }
    }
}
