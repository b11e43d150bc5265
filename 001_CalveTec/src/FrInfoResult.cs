/*
 * Turns a positional array of text fields into read-only values: a serial number, five payment
 * texts, five decimal VAT values and a fiscalized flag. Fields are read by fixed index, so an
 * array with fewer than twelve entries throws IndexOutOfRangeException.
 */
using System;
using System.Globalization;

namespace CalveTec
{
    public class FrInfoResult
    {
        public FrInfoResult(string[] data)
        {
            SerialNumber = data[0];
            PaymentText1 = data[1];
            PaymentText2 = data[2];
            PaymentText3 = data[3];
            PaymentText4 = data[4];
            PaymentText5 = data[5];
            // Invariant culture uses a period as the decimal separator and a comma as a group
            // separator, so "20.00" parses as 20 while "20,00" parses as 2000.
            VatValue1 = Convert.ToDecimal(data[6], CultureInfo.InvariantCulture);
            VatValue2 = Convert.ToDecimal(data[7], CultureInfo.InvariantCulture);
            VatValue3 = Convert.ToDecimal(data[8], CultureInfo.InvariantCulture);
            VatValue4 = Convert.ToDecimal(data[9], CultureInfo.InvariantCulture);
            VatValue5 = Convert.ToDecimal(data[10], CultureInfo.InvariantCulture);
            // Only the exact text "1" gives true; "true", " 1" or "01" all give false.
            Fiscalized = (data[11] == "1" ? 1 : 0) != 0;
        }

        public string SerialNumber { get; private set; }

        public string PaymentText1 { get; private set; }

        public string PaymentText2 { get; private set; }

        public string PaymentText3 { get; private set; }

        public string PaymentText4 { get; private set; }

        public string PaymentText5 { get; private set; }

        public decimal VatValue1 { get; private set; }

        public decimal VatValue2 { get; private set; }

        public decimal VatValue3 { get; private set; }

        public decimal VatValue4 { get; private set; }

        public decimal VatValue5 { get; private set; }

        public bool Fiscalized { get; private set; }

    }
}
