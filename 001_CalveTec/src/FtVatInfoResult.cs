/*
 * Parses a reply of five price-with-VAT totals followed by five VAT values and indexes them as
 * pairs 1 to 5 in Data. The constructor fills the ten decimal properties by position, then builds
 * a new dictionary of immutable tuples from those values, so Data reflects them as they were at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CalveTec
{
    public class FtVatInfoResult
    {
        /// <summary>
        /// These two have public setters, unlike the rest, but changing them does not update the
        /// tuples already stored in Data.
        /// </summary>
        public decimal PriceWithVat1 { get; set; }
        public decimal PriceWithVat2 { get; set; }
        public decimal PriceWithVat3 { get; private set; }
        public decimal PriceWithVat4 { get; private set; }
        public decimal PriceWithVat5 { get; private set; }
        public decimal VatValue1 { get; private set; }
        public decimal VatValue2 { get; private set; }
        public decimal VatValue3 { get; private set; }
        public decimal VatValue4 { get; private set; }
        public decimal VatValue5 { get; private set; }

        /// <summary>
        /// Key n holds (PriceWithVatN, VatValueN); for example, key 3 gives Item1 = PriceWithVat3
        /// and Item2 = VatValue3.
        /// </summary>
        public IDictionary<Int16, Tuple<decimal, decimal>> Data { get; private set; }

        /// <summary>
        /// Reads fields 0 to 8, and field 9 when present, with invariant culture, so a reply with
        /// fewer than nine fields throws IndexOutOfRangeException.
        /// </summary>
        public FtVatInfoResult(string[] data)
        {
            PriceWithVat1 = Convert.ToDecimal(data[0], CultureInfo.InvariantCulture);
            PriceWithVat2 = Convert.ToDecimal(data[1], CultureInfo.InvariantCulture);
            PriceWithVat3 = Convert.ToDecimal(data[2], CultureInfo.InvariantCulture);
            PriceWithVat4 = Convert.ToDecimal(data[3], CultureInfo.InvariantCulture);
            PriceWithVat5 = Convert.ToDecimal(data[4], CultureInfo.InvariantCulture);
            VatValue1 = Convert.ToDecimal(data[5], CultureInfo.InvariantCulture);
            VatValue2 = Convert.ToDecimal(data[6], CultureInfo.InvariantCulture);
            VatValue3 = Convert.ToDecimal(data[7], CultureInfo.InvariantCulture);
            VatValue4 = Convert.ToDecimal(data[8], CultureInfo.InvariantCulture);
            // With exactly nine fields VatValue5 stays 0, so key 5 in Data then pairs
            // PriceWithVat5 with 0.
            if (data.Length > 9)
                VatValue5 = Convert.ToDecimal(data[9], CultureInfo.InvariantCulture);

            Data = new Dictionary<Int16, Tuple<decimal, decimal>>();
            Data.Add(1, new Tuple<decimal, decimal>(PriceWithVat1, VatValue1));
            Data.Add(2, new Tuple<decimal, decimal>(PriceWithVat2, VatValue2));
            Data.Add(3, new Tuple<decimal, decimal>(PriceWithVat3, VatValue3));
            Data.Add(4, new Tuple<decimal, decimal>(PriceWithVat4, VatValue4));
            Data.Add(5, new Tuple<decimal, decimal>(PriceWithVat5, VatValue5));
        }
    }
}
