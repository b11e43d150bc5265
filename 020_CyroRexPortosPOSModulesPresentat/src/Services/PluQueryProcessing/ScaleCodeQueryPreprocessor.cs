/*
 * Recognises a variable-weight EAN-13 code in the search query and turns it into an item number
 * and a weight. The 13 digits and the check digit are checked first, then the "2" plus 6–9 prefix,
 * and only then are SearchQuery and Quantity rewritten. Other queries pass through unchanged.
 */
using System.Linq;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services.PluQueryProcessing
{
    class ScaleCodeQueryPreprocessor : IPluQueryPreprocessor
    {
        private static ScaleCodeQueryPreprocessor instance;
        private static readonly byte[] ean13weights = new byte[] { 1, 3, 1, 3, 1, 3, 1, 3, 1, 3, 1, 3 }; // y = (10 - (x mod 10)) mod 10

        public static ScaleCodeQueryPreprocessor Instance
        {
            get { return instance ?? (instance = new ScaleCodeQueryPreprocessor()); }
        }

        public PluQueryPreprocessingResult Process(PluQueryPreprocessingContext context)
        {
            string query = context.SearchQuery;

            if (IsValidEAN13(query) && HasVariableWeightPluPrefix(query))
            {
                // For "2612340015002", the item number is 261234 (prefix included) and the digit
                // at index 6 is skipped. Digits 7–11, "01500", give 1500 / 1000 = 1.5.
                int itemNo = int.Parse(query.Substring(0, 6));
                decimal weight = decimal.Parse(query.Substring(7, 5)) / 1000;

                context.SearchQuery = itemNo.ToString();
                // A quantity that is already set is multiplied by the weight instead of being
                // replaced, so 3 becomes 3 × 1.5 = 4.5.
                context.Quantity = context.Quantity == null ? weight : context.Quantity * weight;
            }

            return PluQueryPreprocessingResult.Continue;
        }


        static bool IsValidEAN13(string data)
        {
            if (data == null || data.Length != 13 || data.Any(c => !char.IsDigit(c)))
            {
                return false;
            }

            int checksumGiven = 0;
            for (byte k = 0; k < 12; k++)
            {
                checksumGiven += int.Parse(data[k].ToString()) * ean13weights[k];
            }

            // A weighted sum of 58 gives 10 − 8 = 2. A sum ending in 0 gives 10, which the next
            // line resets to 0.
            checksumGiven = 10 - (checksumGiven % 10);
            if (checksumGiven == 10) checksumGiven = 0;
            int checksum = int.Parse(data[12].ToString());

            return (checksumGiven == checksum);
        }

        static bool HasVariableWeightPluPrefix(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return false;
            }

            char prefix1 = query[0];
            char prefix2 = query[1];
            return prefix1 == '2' && (prefix2 == '6' || prefix2 == '7' || prefix2 == '8' || prefix2 == '9');
        }
    }
}
