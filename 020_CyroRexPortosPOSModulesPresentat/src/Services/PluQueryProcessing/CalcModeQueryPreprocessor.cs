/*
 * Splits a leading quantity written as "number*" off the search query, so "3*12345" leaves "12345"
 * as SearchQuery and 3 as Quantity. Other queries are left unchanged, and the next step is always
 * allowed to continue.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services.PluQueryProcessing
{
    class CalcModeQueryPreprocessor : IPluQueryPreprocessor
    {
        private static CalcModeQueryPreprocessor instance;
        private readonly Regex regex;

        public CalcModeQueryPreprocessor()
        {
            // Checks only the prefix: an optional sign, digits with at most one '.' or ',' mark,
            // at most one space, then '*'. Nothing after the star is checked here.
            regex = new Regex(@"^([-+]?[0-9]*[\.\,]?[0-9]+)[ ]?\*");
        }

        public static CalcModeQueryPreprocessor Instance
        {
            get { return instance ?? (instance = new CalcModeQueryPreprocessor()); }
        }


        public PluQueryPreprocessingResult Process(PluQueryPreprocessingContext context)
        {
            string query = context.SearchQuery;

            if (!string.IsNullOrEmpty(query) && regex.IsMatch(query))
            {
                string[] querySplit = query.Split(new char[] { '*' });
                // A query with more than one star, such as "2*3*45", splits into three parts and
                // is left unchanged.
                if (querySplit.Length == 2)
                {
                    string firstQueryPart = querySplit[0];
                    string secondQueryPart = querySplit[1];

                    // Tries the UI culture first, then the invariant culture with ',' read as the
                    // decimal mark; neither reads a thousands separator.
                    if (decimal.TryParse(firstQueryPart, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.CurrentUICulture, out var n1) ||
                        decimal.TryParse(firstQueryPart.Replace(',', '.'), NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out n1))
                    {
                        context.SearchQuery = secondQueryPart;
                        context.Quantity = n1;
                    }
                }
            }

            return PluQueryPreprocessingResult.Continue;
        }
    }
}
